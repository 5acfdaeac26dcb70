using System.Reactive;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Negative value so Ignore stays apart from the real loading stages.
    /// </summary>
    public enum LoadingDataState
    {
        //Общие ситуации
        Ignore = -1, //Игнорим загрузку
        /// <summary>
        /// Values from Error onward apply when LoadingProperty is used in a page view model.
        /// </summary>
        Intact, //Загрузка не начата
        Initializing, //Идет процесс инициализации
        Loading, //Идет стандартная загрузка из кэша и с сервера

        // - при использовании LoadingProperty в PageVm
        Error, //Ошибка при загрузке данных
        NoInternet, //Нет интернета
        NoData, //нет данных
        HasData, //Данные есть и мы их отображаем
    }

    /// <summary>
    /// RetryCommand is meant to leave the Error and NoInternet states.
    /// </summary>
    public interface ILoadingVm
    {
        LoadingDataState LoadingDataState { get; set; }
        ReactiveCommand<Unit, Unit> RetryCommand { get; }
    }
}
