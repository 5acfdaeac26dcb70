/*
 * Widget contract: its type, its items, a text count of further items, and a navigation command.
 */
using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public enum WidgetType
    {
        /// <summary>
        /// Ignore stands apart from the content types Test, Lesson, Homework and Grade.
        /// </summary>
        Ignore,

        Test,
        Lesson,
        Homework,
        Grade
    }

    public interface IWidget
    {
        WidgetType Type { get; }
        string MoreCount { get; }
        ReactiveCommand<Unit, Unit> NavigationCommand { get; }
        IReadOnlyCollection<IWidgetItem> Items { get; }
    }
}
