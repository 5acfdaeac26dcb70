/*
 * Classifies the device into one of three performance levels.
 */
namespace SylaLia.V2.Services.PlatformServices
{
    public enum DevicePerformance
    {
        Low,
        General,
        High
    }
    
    public interface IDeviceInfo
    {
        DevicePerformance GetPerformance();
    }
}
