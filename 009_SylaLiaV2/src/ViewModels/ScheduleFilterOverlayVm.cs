using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static Campus.API.V2.RestClient.DTOs.Schedule.CommonScheduleEventType;
using static Campus.API.V2.RestClient.DTOs.Schedule.CommonScheduleSubtype;
using Resources = Campus.Common.SharedHelpers.Resources;
namespace SylaLia.V2.ViewModels;

public class ScheduleFilterOverlayVm : BaseOverlayVm, ICalendarVm
{
    CompositeDisposable itemsSubscriptions;
    readonly ScheduleFilter defaultFilter;

    public readonly Interaction<FilterPageMode, Unit> SlideInteraction = new();

    [Reactive] public string PageTitle { get; private set; }
    [Reactive] public FilterPageMode FilterMode { get; set; }

    [Reactive] CommonScheduleType SelectedType { get; set; }
    [Reactive] Guid[] SelectedSubjectIds { get; set; }
    [Reactive] Guid[] SelectedTeacherIds { get; set; }

    [Reactive] public DateTime? SelectedDate { get; set; }
    [Reactive] public DateTimeInterval SelectedInterval { get; private set; }
    [Reactive] FilterTimeState SelectedTimeState { get; set; }

    [Reactive] public bool CanReset { get; set; }
    
    public bool ShowEventTypeOptions { get; }
    public bool ShowEventSubTypeOptions { get; }
    public bool ShowStateOptions { get; }
    public bool ShowSubjectOptions { get; }

    public ScheduleFilter ChangedFilter { get; private set; }
    
    public string SelectedTypeName { [ObservableAsProperty] get; }
    public string SelectedSubtypeName { [ObservableAsProperty] get; }
    public string SelectedSubject { [ObservableAsProperty] get; }
    public string SelectedTeacher { [ObservableAsProperty] get; }
    public string SelectedStateName { [ObservableAsProperty] get; }

    [Reactive] public IReadOnlyList<SingleSelectOption> Items { get; private set; }

    public ReactiveCommand<Unit, Unit> SelectTypeCommand { get; }
    public ReactiveCommand<Unit, Unit> SelectSubtypeCommand { get; }
    public ReactiveCommand<Unit, Unit> SelectSubjectCommand { get; }
    public ReactiveCommand<Unit, Unit> SelectTeacherCommand { get; }
    public ReactiveCommand<Unit, Unit> SelectStateCommand { get; }
    public ReactiveCommand<Unit, Unit> SelectDateCommand { get; }
    public ReactiveCommand<Unit, Unit> ResetCommand { get; }
    public ReactiveCommand<Unit, Unit> ApplySelectionCommand { get; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; }

    /// <summary>
    /// Skip(1) leaves out the first declared member of the enum, so every later member becomes a
    /// selectable option and the first never appears in the list.
    /// </summary>
    static IEnumerable<CommonScheduleEventType> TypeValues => Enum.GetValues(typeof(CommonScheduleEventType)).OfType<CommonScheduleEventType>().Skip(1);
    static IEnumerable<CommonScheduleSubtype> SubTypeValues => Enum.GetValues(typeof(CommonScheduleSubtype)).OfType<CommonScheduleSubtype>().Skip(1);
    static IEnumerable<FilterTimeState> TimeStateValues => Enum.GetValues(typeof(FilterTimeState)).OfType<FilterTimeState>().Skip(1);

    public void ResetTo(ScheduleFilter actualFilter)
    {
        SelectedType = actualFilter.Type;
        SelectedSubjectIds = actualFilter.SubjectIds;
        SelectedTeacherIds = actualFilter.TeacherIds;
        SelectedInterval = actualFilter.Interval;
        // The calendar shows only the start day of the interval; a null interval clears the date.
        SelectedDate = actualFilter.Interval?.BeginTime.DateTime;
        SelectedTimeState = actualFilter.State;

        // Reset flow
        FilterMode = FilterPageMode.Home;
    }

    void OnFilterChanged()
    {
        PageTitle = Resources.Localize.Filter;
        
        // The filter is rebuilt from the current selections on every change, so ChangedFilter
        // always mirrors them rather than being edited in place.
        var changedFilter = new ScheduleFilter
        {
            Type = SelectedType,
            SubjectIds = SelectedSubjectIds,
            TeacherIds = SelectedTeacherIds,
            Interval = SelectedInterval,
            State = SelectedTimeState
        };
        
        ChangedFilter = changedFilter;

        // Filter flow
        FilterMode = FilterPageMode.Home;

        UpdateCanReset(changedFilter);
    }

    void UpdateCanReset(ScheduleFilter selected)
    {
        // CanReset depends on ScheduleFilter.Equals; if that compares by reference, the array
        // fields would count as different even when their contents match.
        CanReset = !defaultFilter.Equals(selected);
    }

    /// <summary>
    /// Items are marked selected by Contains on preSelected, which uses the default equality of
    /// TItem, so preselected values must equal the listed values.
    /// </summary>
    void SetItems<TItem>(IEnumerable<TItem> items, Func<TItem, string> nameSelector, TItem[] preSelected = null)
    {
        var optionItems = items.Select(x => new SingleSelectOption { Name = nameSelector(x), IsSelected = preSelected?.Contains(x) == true, ContextObject = x }).ToList();
        // Add "All"
        optionItems.Insert(0, new SingleSelectOption {Name = Resources.Localize.All, IsSelected = optionItems.Count(x => x.IsSelected) == 0, ContextObject = null});
        
        Items = optionItems;
    }
}
