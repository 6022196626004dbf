// Stand-ins for the Umeng analytics SDK and the NiceVibrations device plug-in: each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
    public static class Analytics
    {
        public static void EventObject(string eventId, Dictionary<string, object> attributes) =>
            Console.WriteLine("Umeng: " + eventId + " " + string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value)));
    }

    public static class GA
    {
        public static void FailLevel(string level) => Console.WriteLine("Umeng: fail level " + level);
    }
}

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() => Console.WriteLine("Vibration: haptics initialised");
        /// <summary>
        /// Nothing vibrates here, while NiceVibrations triggers the device's default vibration.
        /// </summary>
        public static void Vibrate() => Console.WriteLine("Vibration: vibrate");
    }
}
