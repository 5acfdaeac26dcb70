/*
 * Pairs a schedule event type with display text: ToString returns its localized name, so controls
 * that show the object's string show that name.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels
{
    public class ScheduleTypeItem
    {
        public ScheduleEventType Type { get; }

        public ScheduleTypeItem(ScheduleEventType type)
        {
            Type = type;
        }

        public override string ToString()
        {
            return Type.Localized();
        }
    }
}
