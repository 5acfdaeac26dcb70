/*
 * Keeps app settings in platform preferences and secure storage, and writes reactive properties
 * back whenever they change. The constructor loads stored values first and binds the properties
 * afterwards. Each binding skips the first value WhenAnyValue emits, so only later changes are
 * written, and a null value removes its key. Migration flags are loaded as a self-observing object
 * that is written whole each time it reports a change. LogsEnabled also drives
 * LogService.IsEnabled.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Xamarin.Essentials;

// ReSharper disable UseObjectOrCollectionInitializer

namespace SylaLia.V2.Services
{
    public class PreferencesService : ReactiveObject, IPreferencesService
    {
        private readonly PreferencesProvider preferences;
        private readonly SecureStorageProvider secureStorage;
        private readonly bool logsEnabledDefault;
        #region Properties

        [Reactive] public string AppCultureName { get; set; }
        
        [Reactive] private string LastUsedApiHost { get; set; }
        
        [Reactive] public bool LogsEnabled { get; set; }

        #endregion

        #region Props
        private ILogger Logger { get; }

        #endregion

        #region Init

        public PreferencesService(PreferencesProvider preferences,
                                  SecureStorageProvider secureStorage)
        {
            this.preferences = preferences;
            this.secureStorage = secureStorage;

            Logger = LoggerEx.Logger(this);
            
            // Must run before BindProperties: the bindings skip only the value present when they
            // subscribe, so loading values after binding would write them straight back to
            // storage.
            InitProperties();
            BindProperties();
        }

        private void InitProperties()
        {
            Migration       = GetSelfBindSerializable<MigrationFlags>(nameof(MigrationFlags));

            AppCultureName    = preferences.Get(nameof(AppCultureName), string.Empty);
            LogsEnabled       = preferences.Get(nameof(LogsEnabled), logsEnabledDefault);
            LastUsedApiHost   = preferences.Get(nameof(LastUsedApiHost), string.Empty);
        }

        private void BindProperties()
        {
            this.StoreWhenChanged(this, x => x.AppCultureName);
            this.StoreWhenChanged(this, x => x.LogsEnabled);
            // No Skip here, so the stored value is applied at startup too. True sets the log level
            // switch to Information; false raises it to Error.
            this.WhenAnyValue(x => x.LogsEnabled).Subscribe(x => LogService.IsEnabled = x);
            this.StoreWhenChanged(this, x => x.LastUsedApiHost);
        }

        #endregion

        public T BindSerializable<T>(string propertyName,
                                     IObservable<T>  observable)
        {
            // Skip(1) assumes the observable emits its current value on subscription; only later
            // values are stored, under propertyName.
            observable.Skip(1)
                      .Subscribe(val => SetOrRemove(propertyName, val));

            return preferences.Get<T>(propertyName);
        }

        public T GetSelfBindSerializable<T>(string propertyName)
                where T: IObservable<Unit>, new()
        {
            var serializable = preferences.Get(propertyName, new T());
            
            // The whole object is serialized again on every change it reports; for MigrationFlags,
            // that is each newly marked flag.
            serializable
            .Subscribe(_ => SetOrRemove(propertyName, serializable));

            return serializable;
        }

        public T Get<T>(string propertyName, T defaultVal = default)
        {
            return preferences.Get(propertyName, defaultVal);
        }

        public void SetOrRemove<T>(string propertyName, T x)
        {
            // A null value deletes the key instead of storing null; for non-nullable value types,
            // this check is always true.
            if (x != null) { preferences.Set(propertyName, x); }
            else           { preferences.Remove(propertyName); }
        }

        public IDisposable StoreWhenChanged<TSource, TProperty>(TSource source,
                                                                Expression<Func<TSource, TProperty>> exp)
                where TSource : IReactiveObject
        {
            if (source == null || exp.IsDefault())
            {
                throw new ArgumentException();
            }
            // The key is the name of the accessed member, which matches the nameof keys read in
            // InitProperties. A lambda whose body is not a member access, such as one wrapped in a
            // conversion, fails this cast.
            string propertyName = ((MemberExpression) exp.Body).Member.Name;

            // WhenAnyValue emits the current value on subscription, and Skip(1) drops it, so the
            // initial value is not rewritten.
            return source.WhenAnyValue(exp)
                         .Skip(1)
                         .Subscribe(val => SetOrRemove(propertyName, val));
        }

        #region Secure Preferences

        public Task<T> GetSecureAsync<T>(string           propertyName,
                                         T                defaultVal = default)
        {
            return secureStorage.GetAsync(propertyName, defaultVal);
        }

        public async Task SetOrRemoveSecureAsync<T>(string propertyName, T val)
        {
            if (val != null) { await secureStorage.SetAsync(propertyName, val); }
            else             { await secureStorage.RemoveAsync(propertyName); }
        }

        public IDisposable StoreSecureWhenChanged<TSource, TProperty>(TSource source,
                                                                      Expression<Func<TSource, TProperty>> exp)
                where TSource : IReactiveObject
        {
            if (source == null || exp.IsDefault())
            {
                throw new ArgumentException();
            }
            string propertyName = ((MemberExpression) exp.Body).Member.Name;

            return source.WhenAnyValue(exp)
                         .Skip(1)
                         .Do(a => Logger.Debug("Saving {Preference}", propertyName))
                         .Select(val => Observable.FromAsync(() => this.SetOrRemoveSecureAsync(propertyName, val)))
                         .Concat()
                         .Subscribe();
        }

        #endregion

        #region General Preferences

        public MigrationFlags Migration { get; private set; }
        #endregion
    }
}
