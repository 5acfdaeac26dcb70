/*
 * Holds a value with an ordered list of rule functions, each returning an error message or
 * null/empty. The constructor registers the rules and then revalidates on every change of Value.
 * The first non-empty message becomes Message and sets IsInvalid, and IsValid exposes the inverse
 * as an observable. Disposing removes the rules and ends the Value subscription.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Color = System.Drawing.Color;

namespace SylaLia.V2.Common.Validation
{
    public class ValidatableProperty<T> : ReactiveUI.ReactiveObject, IValidatableProperty
    {
        [Reactive] public T Value { get; set; }
        [Reactive] public string Message { get; private set; }
        [Reactive] public bool IsInvalid { get; private set; }
        public IObservable<bool> IsValid => this.WhenAnyValue(p => p.IsInvalid).Select(b => !b);

        private readonly List<Func<T, string>> _rules = new List<Func<T, string>>();

        private CompositeDisposable _lifetime;

        public ValidatableProperty(params Func<T,string>[] rules)
        {
            _lifetime = new CompositeDisposable();
            // Rules are added before the Value subscription because WhenAnyValue emits the current
            // value at once, and that first validation must already see them.
            rules.ForEach(r => AddRule(r).DisposeWith(_lifetime));
            this.WhenAnyValue(p => p.Value).Subscribe(_ => Validate()).DisposeWith(_lifetime);
        }

        private void Validate()
        {
            // For rules [required, max 5]: Value "" gets the first rule's message; "abcdefg"
            // passes the first rule and gets the second's message; "abc" gives null, so IsInvalid
            // is false.
            Message = _rules
                .Select(rule => rule(Value))
                .FirstOrDefault(m => !string.IsNullOrEmpty(m));

            IsInvalid = !string.IsNullOrEmpty(Message);
        }

        private IDisposable AddRule(Func<T, string> rule)
        {
            _rules.Add(rule);

            return Disposable.Create(() => _rules.Remove(rule));
        }

        /// <summary>
        /// Use this method in child constructors to validate this property when validationProperty validation state changes
        /// </summary>
        public void ValidateWhenRelatedChanged(IValidatableProperty validatableProperty)
        {
            validatableProperty.WhenAnyObservable(v => v.IsValid).Subscribe(_ => Validate());
        }

        public void Dispose() => _lifetime?.Dispose();
    }

    public class ValidatableString : ValidatableProperty<string>
    {
        public ValidatableString(params Func<string, string>[] rules) : base(rules)
        {
        }
    }
}
