// Stand-in for the maker's analytics library (Syromex.DrFone.Common's DataTracker and
// SensorsTracker, UpgradeGATracker, UpgradeWasHelpers). Nothing is sent anywhere: each recorded
// event is written as one Trace line, so it shows in the updater's log.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Syromex.DrFone.Common.DataTracker
{
    public class DataTracker
    {
        /// <summary>A default tracker until the updater sets its own, so it is never null.</summary>
        public static DataTracker Instace = new DataTracker("", 0, "", "", "", "");

        private readonly string trackingId;

        public DataTracker(string trackingId, int productId, string version, string lang, string path, string company)
        {
            this.trackingId = trackingId;
        }

        public void InitDataCollect()
        {
            Trace.WriteLine("InitDataCollect " + trackingId, "DataTracker");
        }

        public void DataEvent(string action, string label, Dictionary<string, string> data)
        {
            Trace.WriteLine(action + " " + label + " " + string.Join(",", data.Select(p => p.Key + "=" + p.Value)), "DataTracker");
        }
    }
}

namespace Syromex.DrFone.Common.SensorsTracker
{
    public static class SensorsEvent
    {
        public static void Flush()
        {
            Trace.Flush();
        }
    }
}

namespace Syromex.SharpUpgrade.Helpers
{
    public class UpgradeGATracker
    {
        public static UpgradeGATracker Instance;

        private readonly string trackingId;

        private UpgradeGATracker(string trackingId)
        {
            this.trackingId = trackingId;
        }

        public static void Init(string trackingId, string clientId)
        {
            Instance = new UpgradeGATracker(trackingId);
        }

        public void TrackEvent(string category, string action, string label)
        {
            Trace.WriteLine(category + " " + action + " " + label, "UpgradeGATracker " + trackingId);
        }
    }

    public static class UpgradeWasHelpers
    {
        public static void InitSensorsData(string projectName, string trackingId, string userId, string sku, string lang)
        {
            Trace.WriteLine(string.Join(" ", projectName, trackingId, userId, sku, lang), "UpgradeWasHelpers.InitSensorsData");
        }
    }
}
