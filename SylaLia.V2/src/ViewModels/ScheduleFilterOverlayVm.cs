/*
 * A view model for a schedule filter overlay with three pages: a home summary, a multiple-choice
 * list and a calendar. It holds the selections being edited in reactive properties. Select
 * commands build the list page through ShowList, which stores the pending apply step in applyList.
 * ApplySelection commits either that list or the calendar date, and OnFilterChanged then rebuilds
 * ChangedFilter and returns to the home page. While the view is active, each later change of
 * FilterMode is passed to SlideInteraction so the view can animate between pages.
 */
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
    /// <summary>
    /// Owns the Select subscriptions of the list options currently shown; it is replaced on every
    /// ShowList and disposed on deactivation.
    /// </summary>
    CompositeDisposable itemsSubscriptions;
    /// <summary>
    /// The baseline for Reset and CanReset; it also decides, once in the constructor, which option
    /// groups are shown.
    /// </summary>
    readonly ScheduleFilter defaultFilter;

    /// <summary>
    /// Handled by the view with the page being moved to; fired for each FilterMode change after
    /// activation.
    /// </summary>
    public readonly Interaction<FilterPageMode, Unit> SlideInteraction = new();

    [Reactive] public string PageTitle { get; private set; }
    [Reactive] public FilterPageMode FilterMode { get; set; }

    /// <summary>
    /// Holds both the event type and the subtype, read through ToEventType/ToSubType and written
    /// through ReplaceEventType/ReplaceSubtype, so the two name properties below both follow it.
    /// </summary>
    [Reactive] CommonScheduleType SelectedType { get; set; }
    [Reactive] Guid[] SelectedSubjectIds { get; set; }
    [Reactive] Guid[] SelectedTeacherIds { get; set; }

    [Reactive] public DateTime? SelectedDate { get; set; }
    /// <summary>
    /// The committed date range; SelectedDate is only the calendar's pending pick until Apply turns
    /// it into this interval.
    /// </summary>
    [Reactive] public DateTimeInterval SelectedInterval { get; private set; }
    [Reactive] FilterTimeState SelectedTimeState { get; set; }

    [Reactive] public bool CanReset { get; set; }
    
    public bool ShowEventTypeOptions { get; }
    public bool ShowEventSubTypeOptions { get; }
    public bool ShowStateOptions { get; }
    public bool ShowSubjectOptions { get; }

    /// <summary>
    /// Stays null until Apply or Reset runs at least once, since the constructor never sets it.
    /// </summary>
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

    /// <summary>
    /// Opens on the list's current filter; the list's default filter is what Reset returns to, and
    /// the parts it fixes (an event type, a subtype, a state, a subject) are not offered.
    /// </summary>
    public ScheduleFilterOverlayVm(ScheduleFilter actualFilter, ScheduleFilter defaultFilter,
        ICachedItemsProvider<Guid, SubjectData> subjectsProvider,
        ICachedItemsProvider<Guid, TeacherParticipantData> teachersProvider)
    {
        this.defaultFilter = defaultFilter;
        PageTitle = Resources.Localize.Filter;

        // Teachers have no flag and are always offered.
        ShowEventTypeOptions = defaultFilter.Type.ToEventType() == CommonScheduleEventType.Undefined;
        ShowEventSubTypeOptions = defaultFilter.Type.ToSubType() == CommonScheduleSubtype.Undefined;
        ShowStateOptions = defaultFilter.State == FilterTimeState.None;
        ShowSubjectOptions = defaultFilter.SubjectIds.IsNullOrEmpty();

        ResetTo(actualFilter);
        // Compared against the opening filter, so an already customised filter can be reset
        // straight away.
        UpdateCanReset(actualFilter);

        // NamesOrAll turns an empty name list into the localized "All", so a type with no
        // event-type flags reads as "All".
        this.WhenAnyValue(x => x.SelectedType).Select(x => NamesOrAll(x.ToEventType().ListNames())).ToPropertyEx(this, x => x.SelectedTypeName);
        this.WhenAnyValue(x => x.SelectedType).Select(x => NamesOrAll(x.ToSubType().ListNames())).ToPropertyEx(this, x => x.SelectedSubtypeName);
        // Names are looked up in the cached provider at display time; null or empty ids give a
        // null summary.
        this.WhenAnyValue(x => x.SelectedSubjectIds).Select(ids => NamesOrNull(ids, id => subjectsProvider.GetByKey(id)?.Name)).ToPropertyEx(this, x => x.SelectedSubject);
        this.WhenAnyValue(x => x.SelectedTeacherIds).Select(ids => NamesOrNull(ids, id => teachersProvider.GetByKey(id)?.GetFullName())).ToPropertyEx(this, x => x.SelectedTeacher);
        // None means no state filter, so the summary is left null instead of naming it.
        this.WhenAnyValue(x => x.SelectedTimeState).Select(x => x == FilterTimeState.None ? null : x.ListNames()).ToPropertyEx(this, x => x.SelectedStateName);

        // Each list is a multiple choice: Apply takes the checked options into the selection, Back
        // leaves it as it was.
        SelectTypeCommand = ReactiveCommand.Create(() => ShowList(Resources.Localize.ChooseType, TypeValues, x => x.Localized(), SelectedType.ToEventType().Values(),
            selected => SelectedType = SelectedType.ReplaceEventType(selected.Aggregate(CommonScheduleEventType.Undefined, (all, x) => all | x))));
        // Selecting no subtypes folds to Undefined, which the summary shows as "All".
        SelectSubtypeCommand = ReactiveCommand.Create(() => ShowList(Resources.Localize.ChooseSubtype, SubTypeValues, x => x.Localized(), SelectedType.ToSubType().Values(),
            selected => SelectedType = SelectedType.ReplaceSubtype(selected.Aggregate(CommonScheduleSubtype.Undefined, (all, x) => all | x))));
        // Subjects are listed by Id and teachers by Key; the ids passed back are the listed
        // values, so preselection matches by Guid equality.
        SelectSubjectCommand = ReactiveCommand.Create(() => ShowList(Resources.Localize.ChooseSubject, subjectsProvider.GetAll().Select(x => x.Id), id => subjectsProvider.GetByKey(id)?.Name, SelectedSubjectIds,
            selected => SelectedSubjectIds = selected));
        SelectTeacherCommand = ReactiveCommand.Create(() => ShowList(Resources.Localize.Teacher, teachersProvider.GetAll().Select(x => x.Key), id => teachersProvider.GetByKey(id)?.GetFullName(), SelectedTeacherIds,
            selected => SelectedTeacherIds = selected));
        SelectStateCommand = ReactiveCommand.Create(() => ShowList(Resources.Localize.ChooseState, TimeStateValues, x => x.Localized(), SelectedTimeState.Values(),
            selected => SelectedTimeState = selected.Aggregate(FilterTimeState.None, (all, x) => all | x)));
        // Only switches the page; SelectedDate is not committed until ApplySelection.
        SelectDateCommand = ReactiveCommand.Create(() =>
        {
            PageTitle = Resources.Localize.ChooseDate;
            FilterMode = FilterPageMode.Calendar;
        });

        // The calendar's date becomes that whole day; no date clears the interval.
        ApplySelectionCommand = ReactiveCommand.Create(() =>
        {
            if (FilterMode == FilterPageMode.Calendar)
                SelectedInterval = SelectedDate is DateTime date ? new DateTimeInterval(date.Date, date.Date.AddDays(1)) : null;
            else
                applyList?.Invoke();
            OnFilterChanged();
        });
        BackCommand = ReactiveCommand.Create(() =>
        {
            // Reverts the calendar to the committed interval's start day, discarding an unapplied
            // pick; an unapplied list selection is dropped simply because applyList is not called.
            SelectedDate = SelectedInterval?.BeginTime.DateTime;
            PageTitle = Resources.Localize.Filter;
            FilterMode = FilterPageMode.Home;
        });
        // ResetTo alone does not rebuild ChangedFilter or CanReset, so OnFilterChanged must follow
        // it.
        ResetCommand = ReactiveCommand.Create(() =>
        {
            ResetTo(this.defaultFilter);
            OnFilterChanged();
        }, this.WhenAnyValue(x => x.CanReset));

        this.WhenActivated(d =>
        {
            this.WhenAnyValue(x => x.FilterMode)
                .Skip(1)
                .SelectMany(x => SlideInteraction.Handle(x))
                .SubscribeWithErrorLogging(Logger)
                .DisposeWith(d);
            // Option subscriptions are made outside this activation scope, so they are released
            // here when the view deactivates.
            Disposable.Create(() => itemsSubscriptions?.Dispose()).DisposeWith(d);
        });
    }

    /// <summary>
    /// Set by ShowList and invoked by ApplySelection on the list page; it reads Items at apply
    /// time, not when the list was built.
    /// </summary>
    Action applyList;

    static string NamesOrAll(string names) => string.IsNullOrEmpty(names) ? Resources.Localize.All : names;

    /// <summary>
    /// Example: two ids give "NameA, NameB", while null or an empty array gives null.
    /// </summary>
    static string NamesOrNull(Guid[] ids, Func<Guid, string> name) => ids.IsNullOrEmpty() ? null : string.Join(", ", ids.Select(name));

    void ShowList<TItem>(string title, IEnumerable<TItem> items, Func<TItem, string> nameSelector, TItem[] preSelected, Action<TItem[]> apply)
    {
        SetItems(items, nameSelector, preSelected);

        // "All" (no context object) clears the others; any other option toggles, and "All" is
        // checked again when none is left.
        itemsSubscriptions?.Dispose();
        itemsSubscriptions = new CompositeDisposable();
        // SetItems always inserts "All" at index 0, so this is the "All" option of the current
        // list.
        var all = Items[0];
        foreach (var option in Items)
        {
            option.SelectCommand.Subscribe(x =>
            {
                if (x == all)
                    foreach (var other in Items) other.IsSelected = other == all;
                else
                {
                    // Example with [All, A, B]: selecting A checks A and unchecks All; selecting A
                    // again leaves nothing checked, so All is checked again.
                    x.IsSelected = !x.IsSelected;
                    all.IsSelected = Items.All(o => o == all || !o.IsSelected);
                }
            }).DisposeWith(itemsSubscriptions);
        }

        // "All" is excluded, so a list left on "All" applies an empty array: Undefined for type,
        // subtype or None for state, and an empty id array for subjects or teachers.
        applyList = () => apply(Items.Where(x => x.IsSelected && x != all).Select(x => (TItem)x.ContextObject).ToArray());
        PageTitle = title;
        FilterMode = FilterPageMode.List;
    }

    /// <summary>
    /// Copies every part of the filter into the editable selections and shows the home page, but
    /// leaves ChangedFilter and CanReset untouched.
    /// </summary>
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

    /// <summary>
    /// Runs after Apply and after Reset, so ChangedFilter and CanReset are refreshed together each
    /// time.
    /// </summary>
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
        // A null preSelected checks nothing, which leaves only "All" checked.
        var optionItems = items.Select(x => new SingleSelectOption { Name = nameSelector(x), IsSelected = preSelected?.Contains(x) == true, ContextObject = x }).ToList();
        // Add "All"
        optionItems.Insert(0, new SingleSelectOption {Name = Resources.Localize.All, IsSelected = optionItems.Count(x => x.IsSelected) == 0, ContextObject = null});
        
        // Replacing Items swaps the whole list; ShowList then subscribes to the new options and
        // disposes the old subscriptions.
        Items = optionItems;
    }
}
