/*
 * Holds a test's live, observable status flags. The constructor derives IsError from
 * ParticipateState and SubmitState, so it updates whenever either changes. ValidateWith copies a
 * restored TestStatusPlain onto these flags and ignores a default one.
 */
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Test;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
	public class TestStatusVm : ReactiveUI.ReactiveObject
	{
		public TestStatusVm()
		{
			// IsError is true when participation is Error or submission is SubmitError;
			// DistinctUntilChanged suppresses repeats of the same value.
			this.WhenAnyValue(p => p.ParticipateState, p => p.SubmitState).Select(p =>
				p.Item1 == ParticipateState.Error || p.Item2 == SubmitState.SubmitError).DistinctUntilChanged()
				.ToPropertyEx(this, x => x.IsError);
		}

		public override string ToString()
		{
			return "StatusVm:"+ 
				"\nIsVisited:" + IsVisited +
				"\nParticipateState:" + ParticipateState +
				"\nCacheState:" + CacheState +
				"\nSubmitState:" + SubmitState;
		}

		[Reactive]
		public bool IsVisited { get; set; }

		[Reactive]
		public bool InvalidData { get; set; }
        
		[Reactive]
		public ParticipateState ParticipateState { get; set; }

		[Reactive]
		public CacheState CacheState { get; set; }

		[Reactive]
		public SubmitState SubmitState { get; set; }

		[ObservableAsProperty]
		public bool IsError { get; }

		public void ValidateWith(TestStatusPlain plain)
		{
			// A default plain means nothing was stored, so the current flags are kept.
			if (plain.IsDefault())
				return;
            
			// InvalidData is not copied from the plain; only these four flags are.
			IsVisited = plain.IsVisited;
			ParticipateState = plain.ParticipateState;
			CacheState = plain.CacheState;
			SubmitState = plain.SubmitState;
		}
	}
}
