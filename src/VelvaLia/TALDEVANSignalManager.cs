using UnityEngine;
using SKSignals;
using VelvaLia;

namespace VelvaLia {
        //--------------------------------------
        // TALDEVAN Signal Manager
        //
        // This is a listener/event-handler pattern. Basically:
        // 1. signals are sent by the emitter without knowing which object (or how many)
        //    might receive/use it
        // 2. receivers that need to know about a signal invoke the AddListener()
        //    function with a function that has a corresponding signature to the signal.
        //    It will then be called when the signal is emitted.
        //-----------------------------------------------------

        public class TaldevanSignalManager : SKSignalManager
        {                
                //------------------------------------------------
                // Signal id's
                
                // C# notational sugar
                
                // Parameters: none
                public const string kSocialAuthenticated = "SocialAuthenticated";
                
                // Parameters: a string with the button's name, object with any relevant data
                public const string kUIButtonPressed = "UIButtonPressed";
                
                // Parameters: a string with the audio clip's name to play
                public const string kPlayAudioClip = "PlayAudioClip";

                //------------------------------------------------
                // Singleton
    
                protected static TaldevanSignalManager s_instance;
    
                /// <summary>
                /// The constructor registers all three signals. Emitters and listeners must use
                /// these constants with the parameter types given here: none, (string, object) and
                /// (string).
                /// </summary>
                protected TaldevanSignalManager()
                {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSignalManager Construction" );
                                
                                // Add signals
                                AddSignal( kSocialAuthenticated, new SKSignal() );
                                AddSignal<string, object>( kUIButtonPressed, new SKSignal<string, object>() );
                                AddSignal<string>( kPlayAudioClip, new SKSignal<string>() );
                }

                /// <summary>
                /// The first read creates the instance, whose constructor registers the signals.
                /// Every later read returns that same object.
                /// </summary>
                public static TaldevanSignalManager Instance {
                                get 
                                {
                                                // force instantiation when there is no instance
                                                if(s_instance == null) {
                                                                s_instance = new Echo.EchoSignalManager();
                                                }
                                                    
                                                return s_instance; 
                                }
                }
               
    }
}
