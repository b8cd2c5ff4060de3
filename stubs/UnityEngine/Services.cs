// Stands in for Unity's device and cloud services that the game reaches: UnityEngine.Analytics (Analytics.Transaction),
// the Android bridge (AndroidJavaClass), and the namespaces UnityEngine.Advertisements and
// UnityEngine.Store, which the game imports without using anything from them.
// Test hooks: Analytics.Transactions and AndroidJavaClass.Calls record what the game asked; each has Reset().
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

	public class AnalyticsTransaction
	{
		public string productId;
		public decimal amount;
		public string currency;
		public string receiptPurchaseData;
		public string signature;
	}

	/// <summary>Records each reported transaction in Transactions; nothing is sent anywhere.</summary>
	public static class Analytics
	{
		public static readonly List<AnalyticsTransaction> Transactions = new List<AnalyticsTransaction>();

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Transactions.Add(new AnalyticsTransaction { productId = productId, amount = amount, currency = currency, receiptPurchaseData = receiptPurchaseData, signature = signature });
			return AnalyticsResult.Ok;
		}

		public static void Reset() { Transactions.Clear(); }
	}
}

namespace UnityEngine.Advertisements
{
	/// <summary>Unity Ads: imported by the game, nothing of it used; no ads are shown here.</summary>
	public static class Advertisement
	{
	}
}

namespace UnityEngine.Store
{
	/// <summary>Unity's store-service namespace: imported by the game, nothing of it used.</summary>
	public static class StoreService
	{
	}
}

namespace UnityEngine
{
	/// <summary>One call the game made into Java: class, method and arguments.</summary>
	public class AndroidJavaCall
	{
		public string className;
		public string methodName;
		public object[] args;
		public override string ToString() { return className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString())) + ")"; }
	}

	/// <summary>A Java class reached through JNI. No Java runs here: every static call is recorded in Calls.</summary>
	public class AndroidJavaClass : IDisposable
	{
		public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

		readonly string m_className;

		public AndroidJavaClass(string className) { m_className = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			Calls.Add(new AndroidJavaCall { className = m_className, methodName = methodName, args = args ?? new object[0] });
		}

		public static void Reset() { Calls.Clear(); }

		// No native handle here to release.
		public void Dispose() { }
	}
}
