/*
 * Carries the text, type, optional icon and display duration of one toast. A missing duration is
 * stored as TimeSpan.MaxValue instead of staying null.
 */
using System;
using SylaLia.Plugin.IconFont;

namespace SylaLia.V2.Services
{
    public class ToastRequest
    {
        public string Text { get; }
        public TimeSpan ShowTime;
        public CampusIcon? Icon { get; }
        public ToastType ToastType { get; }
        
        public ToastRequest(string text, ToastType type, TimeSpan? showTime = default, CampusIcon? icon = default)
        {
            Text = text;
            ToastType = type;
            ShowTime = showTime ?? TimeSpan.MaxValue;
            Icon = icon;
        }
    }
}
