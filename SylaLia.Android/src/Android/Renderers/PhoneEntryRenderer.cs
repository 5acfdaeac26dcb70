/*
 * Renders a PhoneEntry as a FrameLayout that stacks a TextView under an EditText, so the EditText
 * holds the typed number and the TextView behind it shows the rest of a phone mask. Every edit
 * runs through the ITextWatcher callbacks. BeforeTextChanged records the old text and caret.
 * AfterTextChanged asks the element to format the number, writes the result back, moves the caret
 * with SetPosition, redraws the mask and pushes the unformatted number to PhoneNumberProperty.
 * Property changes and focus requests from the element are applied to the two native views, and
 * Dispose unhooks the listeners before releasing them.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using SylaLia.Android.Renderers;
using SylaLia.Android.Renderers.Helpers;
using SylaLia.V2.Views.Controls;
using TextAlignment = Android.Views.TextAlignment;

namespace SylaLia.Android.Renderers
{
	public class PhoneEntryRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<PhoneEntry, FrameLayout>, ITextWatcher
	{
		/// <summary>
		/// Input view drawn on top of backText; it carries the text watcher and the editor-action
		/// handler.
		/// </summary>
		EditText editText;
		/// <summary>
		/// Mask view drawn behind editText; it takes the same font size and the placeholder colour.
		/// </summary>
		TextView backText;
		bool disposed;
		/// <summary>
		/// State that BeforeTextChanged captures before each user edit and SetPosition reads after
		/// formatting: the old text, the old caret index, whether no characters were inserted, and
		/// whether the edit began at index 0 of a text shorter than two characters.
		/// </summary>
		private string beforeText;
		private int beforeSelectionStart;
		private bool isDeletion;
		/// <summary>
		/// Set while AfterTextChanged rewrites the editable; the Clear and Append calls fire the
		/// watcher callbacks again, and this flag makes those nested calls return at once instead
		/// of reformatting recursively.
		/// </summary>
		bool formattingIsBusy;
		private bool isStart;

		protected override FrameLayout CreateNativeControl()
		{
			return new FrameLayout(Context);
		}

		public PhoneEntryRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<PhoneEntry> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement == null)
			{
				return;
			}

			if (Control == null)
			{
				SetNativeControl(CreateNativeControl());
			}

			if (editText == null)
			{
				editText = new EditText(Context);
			}

			if (backText == null)
			{
				backText = new TextView(Context);
			}

			Control.SetBackgroundColor(Color.Transparent);
			editText.SetBackgroundColor(Color.Transparent);
			backText.SetBackgroundColor(Color.Transparent);

			Control.SetPadding(0, 0, 0, 0);
			editText.SetPadding(0, 0, 0, 0);
			backText.SetPadding(0, 0, 0, 0);

			// Clearing first keeps a repeated element change from adding the views twice; backText
			// is added first, so editText lies above it.
			Control.RemoveAllViews();
			Control.AddView(backText);
			Control.AddView(editText);

			editText.InputType = InputTypes.ClassNumber;
			// Removing before adding keeps a repeated OnElementChanged from registering the
			// watcher and the handler a second time.
			editText.RemoveTextChangedListener(this);
			editText.EditorAction -= OnEditorAction;
			editText.AddTextChangedListener(this);
			editText.EditorAction += OnEditorAction;
			// Typing is limited to digits, space and plus.
			editText.KeyListener = DigitsKeyListener.GetInstance("0123456789 +");

			// RevealOnFocusHint exists from API 26, hence the check for versions above 25.
			if ((int)Build.VERSION.SdkInt > 25)
			{
				editText.RevealOnFocusHint = false;
			}

			UpdatePlaceholder();
			UpdateFont();
			SetFlowDirection();
			// Set last, after the watcher is attached, so the initial number passes through
			// AfterTextChanged and is formatted and masked like typed input.
			editText.Text = Element.PhoneNumber;
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// A renderer whose Java peer handle is already zero ignores late property
			// notifications.
			if (IsDisposed())
			{
				return;
			}

			switch (e.PropertyName)
			{
				case nameof(PhoneEntry.FlowDirection):
					SetFlowDirection();
					break;

				case nameof(PhoneEntry.FontSize):
				case nameof(PhoneEntry.TextColor):
					UpdateFont();
					break;

				case nameof(PhoneEntry.Placeholder):
				case nameof(PhoneEntry.PlaceholderColor):
					UpdatePlaceholder();
					break;

				case nameof(PhoneEntry.PhoneNumberSetter):
					UpdateText();
					break;
			}
		}

		private void UpdateText()
		{
			// A null or empty setter value is ignored, so this path cannot clear the field; a
			// non-empty value is written to editText and then reformatted by the watcher.
			if (!string.IsNullOrEmpty(Element.PhoneNumberSetter))
				editText.Text = Element.PhoneNumberSetter;
		}

		protected override void OnFocusChangeRequested(object sender, Xamarin.Forms.VisualElement.FocusRequestArgs e)
		{
			if (IsDisposed())
			{
				return;
			}

			if (e.Focus)
			{
				ShowKeyboard(editText);
			}
			else
			{
				HideKeyboard(editText);
			}

			// Marks the request as handled once the keyboard has been shown or hidden for
			// editText.
			e.Result = true;
		}

		public void AfterTextChanged(IEditable s)
		{
			if (formattingIsBusy)
			{
				return;
			}

			formattingIsBusy = true;
			var stringText = s.ToString();

			// The element splits the raw text into the digits to store, the full mask to show
			// behind, and the display text to put in the field.
			var (unformattedNumber, phoneMask, number) = Element.GetFormattedNumber(stringText);

			// Because the whole editable is replaced, the caret is set explicitly afterwards.
			s.Clear();
			s.Append(number);
			SetPosition(number);
			SetBackgroundMask(phoneMask, number);
			Element.SetValueFromRenderer(PhoneEntry.PhoneNumberProperty, unformattedNumber);
			formattingIsBusy = false;
		}

		public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
		{
			if (formattingIsBusy)
			{
				return;
			}

			beforeText = editText.Text;
			beforeSelectionStart = editText.SelectionStart;
			// after is the count of new characters; zero means the edit only removed text.
			isDeletion = after < 1;
			isStart = start == 0 && editText.Text?.Length < 2;
		}

		public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
		{ }

		/// <summary>
		/// Chooses the caret index in the formatted text. If the edit began on an almost empty
		/// field, or the result is empty, the caret goes to the end. After a deletion or a shrink,
		/// it goes one left of the old caret and steps back over a space. After an insertion, it
		/// goes one right of the old caret, plus one more if it would land on a space or plus.
		/// Example: old caret 3 and text "123 4" give 5; old caret 5 and deleted-to text "123 5"
		/// give 3.
		/// </summary>
		private void SetPosition(string text)
		{
			int position;

			if (isStart || text.Length <= 0)
			{
				position = text.Length;
			}
			else
			{
				position = text?.Length ?? 0;

				if (isDeletion || text?.Length < beforeText?.Length)
				{
					position = beforeSelectionStart - 1;
					if (text?.Length > position && position > 0 && char.IsWhiteSpace(text[position - 1]))
					{
						position--;
					}
				}
				else
				{
					position = beforeSelectionStart;
					if (text?.Length > position && (char.IsWhiteSpace(text[position]) || text[position] == '+'))
					{
						position++;
					}
					position++;
				}
				// Clamping keeps SetSelection within 0..text.Length, the range it accepts.
				if (position > text.Length) { position = text.Length; }
				if (position < 0) { position = 0; }
			}

			editText.SetSelection(position);
		}

		private void UpdatePlaceholder()
		{
			editText.Hint = Element.Placeholder;

			// The placeholder colour also paints backText, so the unfilled part of the mask looks
			// like hint text.
			var color = Element.PlaceholderColor.ToAndroid();
			editText.SetHintTextColor(color);
			backText.SetTextColor(color);
		}

		private void UpdateFont()
		{
			editText.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
			// backText is sized like editText, so the mask characters are drawn at the same size
			// as the typed ones.
			backText.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
			editText.SetTextColor(Element.TextColor.ToAndroid());
		}

		/// <summary>
		/// Whatever the element's FlowDirection, both views get start alignment and all three are
		/// forced to left-to-right layout; on API 17+ with RTL support, start is set through
		/// TextAlignment rather than gravity.
		/// </summary>
		private void SetFlowDirection()
		{
			if ((int)Build.VERSION.SdkInt < 17 || !Context.HasRtlSupport())
			{
				backText.Gravity = editText.Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
			}
			else
			{
				backText.TextAlignment = editText.TextAlignment = TextAlignment.ViewStart;
				backText.Gravity = editText.Gravity = GravityFlags.CenterVertical;
			}

			this.Control.LayoutDirection = backText.LayoutDirection = editText.LayoutDirection = LayoutDirection.Ltr;
		}

		private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			HideKeyboard(editText);
			Element?.SendReturn();
		}

		/// <summary>
		/// withMask is the full mask; its first text.Length characters are painted transparent, so
		/// only the part beyond the typed text shows behind editText. Example: a 12-character mask
		/// and 5 typed characters show the last 7. A blank mask clears backText.
		/// </summary>
		private void SetBackgroundMask(string withMask, string text)
		{
			if (!string.IsNullOrWhiteSpace(withMask))
			{
				var span = new SpannableString(withMask);
				span.SetSpan(new ForegroundColorSpan(Color.Transparent), 0, text?.Length ?? 0, SpanTypes.InclusiveExclusive);

				backText.TextFormatted?.Dispose();
				backText.TextFormatted = span;
			}
			else
			{
				backText.TextFormatted = null;
			}
		}

		private void ShowKeyboard(TextView view)
		{
			if (view?.Context == null)
			{
				return;
			}

			var inputMethodManager = view.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;

			// Focus and the forced soft-keyboard request are posted to the main thread; the
			// manager is disposed after use.
			Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
			{
				view.RequestFocus();
				inputMethodManager?.ShowSoftInput(view, ShowFlags.Forced);
				inputMethodManager?.Dispose();
			});
		}

		private void HideKeyboard(TextView view)
		{
			if (view?.Context == null)
			{
				return;
			}

			// The manager is disposed when the block ends; focus is cleared even when the view has
			// no window token.
			using (var inputMethodManager = view.Context.GetSystemService(Context.InputMethodService) as InputMethodManager)
			{
				var token = view.WindowToken;

				if (token != null && inputMethodManager != null)
				{
					inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
				}

				view.ClearFocus();
			}
		}

		/// <summary>
		/// A zero Handle means the Java peer of this renderer has been released.
		/// </summary>
		private bool IsDisposed()
		{
			return Handle == IntPtr.Zero;
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag keeps the cleanup from running twice.
			if (disposed)
			{
				return;
			}
			disposed = true;

			if (disposing)
			{
				if (editText != null)
				{
					// The watcher and the handler are detached before the views are disposed and
					// nulled.
					editText.RemoveTextChangedListener(this);
					editText.EditorAction -= OnEditorAction;
					editText.Dispose();
					editText = null;
					backText.Dispose();
					backText = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
