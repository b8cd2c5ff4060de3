// Stands in for PlayMaker's FSM variables (HutongGames.PlayMaker): named ints, bools and arrays
// that an FSM's actions and the game's code share. In PlayMaker they are declared in the FSM's
// scene data; here naming one declares it (the first Get makes it, with a default value).
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmInt
	{
		public string Name;
		public int Value;
	}

	public class FsmBool
	{
		public string Name;
		public bool Value;
	}

	public class FsmArray
	{
		public string Name;
		public object[] Values = new object[0];
	}

	public class FsmVariables
	{
		readonly Dictionary<string, FsmInt> m_ints = new Dictionary<string, FsmInt>();
		readonly Dictionary<string, FsmBool> m_bools = new Dictionary<string, FsmBool>();
		readonly Dictionary<string, FsmArray> m_arrays = new Dictionary<string, FsmArray>();

		public FsmInt GetFsmInt(string name) { return Get(m_ints, name, () => new FsmInt { Name = name }); }
		public FsmBool GetFsmBool(string name) { return Get(m_bools, name, () => new FsmBool { Name = name }); }
		public FsmArray GetFsmArray(string name) { return Get(m_arrays, name, () => new FsmArray { Name = name }); }

		static T Get<T>(Dictionary<string, T> vars, string name, System.Func<T> make)
		{
			T v;
			if(!vars.TryGetValue(name, out v))
			{
				v = make();
				vars[name] = v;
			}
			return v;
		}
	}
}
