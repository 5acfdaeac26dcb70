/*
 * Placeholder entries, one per widget type, whose ids come from the type so that each type's group
 * in a keyed cache has a fixed, predictable member. They report themselves as visited and never
 * signal a refresh, and WidgetVm filters them out of both its item list and its unvisited count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Resources;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using DynamicData;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public interface IWidgetGroupInitializer : IWidgetItem
    {
    }

    public class WidgetGroupInitializer : ReactiveObject, IWidgetGroupInitializer
    {
        public static readonly IEnumerable<char> EmptyGuid = Guid.Empty.ToString().AsEnumerable();

        public static readonly WidgetGroupInitializer Test = new WidgetGroupInitializer(WidgetType.Test);

        public static readonly WidgetGroupInitializer Lesson = new WidgetGroupInitializer(WidgetType.Lesson);

        public static readonly WidgetGroupInitializer Homework = new WidgetGroupInitializer(WidgetType.Homework);

        public static readonly WidgetGroupInitializer Grade = new WidgetGroupInitializer(WidgetType.Grade);

        public bool IsVisited { get; set; } = true;

        public WidgetGroupInitializer(WidgetType type)
        {
            var wType = $"{(int) type:D2}";

            // The empty Guid text drops as many trailing zeros as the padded type number has
            // digits, and the number takes their place. For example, type value 3 gives "03" and
            // the id 00000000-0000-0000-0000-000000000003.
            Id = Guid.ParseExact($"{string.Concat(EmptyGuid.SkipLast(wType.Length))}{wType}", "D");

            WidgetType = type;
        }

        public Guid Id { get; set; }

        public Guid Key => Id;

        public WidgetType WidgetType { get; }
        public IObservable<Unit> Refresh => Observable.Empty(Unit.Default);
    }
}
