using System.Collections.Generic;
using UnityEngine;

namespace VelvaLia.Util.Impl {
    //--------------------------------------
    // Simple Log Channels
    //
    // Logging by channel: a message is written, tagged with its channel, only while that channel
    // is enabled. No channel is enabled at first.
    //--------------------------------------
    public class SimpleLogChannels {
        public static readonly SimpleLogChannels SLC = new SimpleLogChannels();

        HashSet<string> m_enabledChannels = new HashSet<string>();

        public void SetChannelEnabled(string channel, bool enabled)
        {
            if(enabled) m_enabledChannels.Add(channel); else m_enabledChannels.Remove(channel);
        }

        public void Log(string msg, string channel, LogType type)
        {
            if(!m_enabledChannels.Contains(channel))
            {
                return;
            }
            string line = "[" + channel + "] " + msg;
            if(type == LogType.Warning) Debug.LogWarning(line);
            else if(type == LogType.Log) Debug.Log(line);
            else Debug.LogError(line);
        }
    }
}
