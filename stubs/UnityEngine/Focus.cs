// The engine stand-in's application focus, not a Unity API: the host loses or regains the focus (the player leaves
// the app or comes back) and every active behaviour gets OnApplicationFocus and OnApplicationPause, as Unity sends them
// on a phone (leaving: focus false, then pause true; coming back: pause false, then focus true).
using System.Linq;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public static void SetFocus(bool focus)
        {
            if (focus)
            {
                SendToActive("OnApplicationPause", false);
                SendToActive("OnApplicationFocus", true);
            }
            else
            {
                SendToActive("OnApplicationFocus", false);
                SendToActive("OnApplicationPause", true);
            }
        }

        static void SendToActive(string message, bool value)
        {
            foreach (MonoBehaviour mb in behaviours.Where(b => b.isActiveAndEnabled && !b.destroyed).ToArray()) CallMessage(mb, message, value);
        }
    }
}
