using UnityEngine;

namespace RootMotion {

    // Forwards trigger events to a target gameobject.
    public class TriggerEventBroadcaster : MonoBehaviour
    {
        //a target gameobject to receive OnTriggerEvents
        public GameObject target;

        void OnTriggerEnter(Collider collider)
        {
            // DontRequireReceiver means a target without this handler raises no error; with no
            // target the event is dropped.
            if (target != null)  target.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
        }

        void OnTriggerStay(Collider collider)
        {
            if (target != null)  target.SendMessage("OnTriggerStay", collider, SendMessageOptions.DontRequireReceiver);
        }

        void OnTriggerExit(Collider collider)
        {
            if (target != null)  target.SendMessage("OnTriggerExit", collider, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Editor warning message system with the "log once" functionality.
    public static class Warning
    {
        // Has the warning been logged?
        public static bool logged = false;
        
        public delegate void Logger(string message);

        // Logs a warning message through the given logger.
        public static void Log(string message, Logger logger, bool logInEditMode = false) {
            // Edit mode returns before the flag is set, so the single warning is kept for play
            // mode.
            if (!logInEditMode && !Application.isPlaying) return;

            // Log the warning
            if (!logged) {
                // One flag serves every message and both overloads: after the first warning, all
                // others are dropped until logged is reset.
                if (logger != null) logger(message);
                logged = true;
            }
        }

        // Logs a warning message to the console with the given context.
        public static void Log(string message, Transform context, bool logInEditMode = false) {
            if (!logInEditMode && !Application.isPlaying) return;
            
            // Log the warning
            if (!logged) {
                Debug.LogWarning(message, context);
                logged = true;
            }
        }
    }
}
