// Stand-in for Xam.Plugin.Battery (Plugin.Battery): no battery here, so charge and status are plain
// settable values, full (100 %) and charging by default.
using Plugin.Battery.Abstractions;

namespace Plugin.Battery.Abstractions
{
    public enum BatteryStatus
    {
        Charging,
        Discharging
    }

    public interface IBattery
    {
        int RemainingChargePercent { get; }

        BatteryStatus Status { get; }
    }
}

namespace Plugin.Battery
{
    public class BatteryImplementation : IBattery
    {
        public int RemainingChargePercent { get; set; } = 100;

        public BatteryStatus Status { get; set; } = BatteryStatus.Charging;
    }

    public static class CrossBattery
    {
        private static readonly BatteryImplementation Implementation = new BatteryImplementation();

        public static IBattery Current
        {
            get { return Implementation; }
        }
    }
}
