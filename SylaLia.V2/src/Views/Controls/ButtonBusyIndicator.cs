/*
 * A button with a busy spinner laid over one of its two 40-unit side columns. The inner button
 * spans the whole grid while the spinner sits on top in the left or right column. Each bindable
 * property's change callback copies the new value onto the inner button or spinner. Assigning a
 * ReactiveUI command subscribes to its executing state, which starts and fades the spinner on the
 * main thread, and then hands the command to the inner button.
 */
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
	public class ButtonBusyIndicator : Grid
	{
		private readonly Button _button;
		private readonly ActivityIndicator _indicator;

		public ButtonBusyIndicator ()
		{
            _button = new Button();
            // The spinner starts stopped and fully transparent, and InputTransparent lets taps on
            // it reach the button underneath.
            _indicator = new ActivityIndicator
            {
                IsRunning = false,
                Opacity = 0,
                Color = Color.Black,
                Margin = 8,
                InputTransparent = true
            };

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
            };
            // Three columns of 40, the remaining width, and 40; only the two side columns ever
            // hold the spinner.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(40, GridUnitType.Absolute) },
                new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition{ Width = new GridLength(40, GridUnitType.Absolute) },
            };

            // Spans columns 0 up to 3 (all three) in row 0, and is added before the spinner so the
            // spinner draws above it.
            Children.Add(_button, 0, 3, 0, 1);

            // Change callbacks do not run for a property's default value, so the default Right
            // placement has to be applied here.
            SetIndicatorPosition(IndicatorPosition.Right);
        }


        #region ButtonStyle

        /// <summary>
        /// Set once from its binding; the callback passes the style straight to the inner button.
        /// </summary>
        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(
            propertyName: nameof(ButtonStyle),
            returnType: typeof(Style),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: (bindable, oldvalue, newvalue) =>
            {
                var btnIndicator = (ButtonBusyIndicator) bindable;
                btnIndicator.SetButtonStyle((Style) newvalue);
            });

        public Style ButtonStyle
        {
            get => ((Style)GetValue(ButtonStyleProperty));
            set => SetValue(ButtonStyleProperty, value);
        }

        private void SetButtonStyle(Style value)
        {
            if (_button == null) return;

            _button.Style = value;
        }

        #endregion

        #region IndicatorPosition

        public static readonly BindableProperty IndicatorPositionProperty = BindableProperty.Create(
            propertyName: nameof(IndicatorPosition),
            returnType: typeof(IndicatorPosition),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: IndicatorPosition.Right,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: (bindable, oldvalue, newvalue) =>
            {
                var btnIndicator = (ButtonBusyIndicator)bindable;
                btnIndicator.SetIndicatorPosition((IndicatorPosition)newvalue);
            });


        public IndicatorPosition IndicatorPosition
        {
            get => (IndicatorPosition)GetValue(IndicatorPositionProperty);
            set => SetValue(IndicatorPositionProperty, value);
        }

        /// <summary>
        /// Removing the spinner first keeps it from being added twice when the position changes; a
        /// value other than Left or Right leaves it out of the grid.
        /// </summary>
        private void SetIndicatorPosition(IndicatorPosition value)
        {
            if (Children.Contains(_indicator))
            {
                Children.Remove(_indicator);
            }

            switch (value)
            {
                case IndicatorPosition.Left:
                    Children.Add(_indicator, 0, 0);
                    break;
                case IndicatorPosition.Right:
                    Children.Add(_indicator, 2, 0);
                    break;
            }
        }
        #endregion



        #region IndicatorColor

        /// <summary>
        /// Its callback does not run for the Black default, so the spinner's colour set in the
        /// constructor is what shows until another colour is assigned.
        /// </summary>
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(
            propertyName: nameof(IndicatorColor),
            returnType: typeof(Color),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: Color.Black,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: (bindable, oldvalue, newvalue) =>
            {
                var btnIndicator = (ButtonBusyIndicator)bindable;
                btnIndicator.SetIndicatorColor((Color)newvalue);
            });


        public Color IndicatorColor
        {
            get => (Color)GetValue(IndicatorColorProperty);
            set => SetValue(IndicatorColorProperty, value);
        }

        private void SetIndicatorColor(Color value)
        {
            if (_indicator == null) return;

            _indicator.Color = value;
        }
        #endregion

        #region IndicatorVisibleDelay

        public static readonly BindableProperty IndicatorVisibleDelayProperty = BindableProperty.Create(
            propertyName: nameof(IndicatorVisibleDelay),
            returnType: typeof(int),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: 500,
            defaultBindingMode: BindingMode.OneTime);

        public int IndicatorVisibleDelay
        {
            get => (int)GetValue(IndicatorVisibleDelayProperty);
            set => SetValue(IndicatorVisibleDelayProperty, value);
        }
        #endregion

        #region Text

        /// <summary>
        /// Unlike the other properties this binds one-way, so later changes in the source keep
        /// updating the button's text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var btnIndicator = (ButtonBusyIndicator)bindable;
                btnIndicator.SetText((string)newVal);
            });

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void SetText(string value)
        {
            if (_button == null) return;

            _button.Text = value;
        }
        #endregion

        #region Command

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(ButtonBusyIndicator),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnTouchCommandPropertyChanged);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// A null command returns early, so the button keeps whatever command it already had. Any
        /// value that is not a ReactiveUI command throws, so a plain ICommand is refused here.
        /// </summary>
        private static void OnTouchCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var buttonIndicator = bindable as ButtonBusyIndicator;
            if (newvalue == null) return;

            var command = newvalue as IReactiveCommand;
            if (buttonIndicator == null || command == null || !(newvalue is ICommand))
                throw new ArgumentException("ButtonBusyIndicator Command misconfiguration");
            buttonIndicator.OnTouchCommandChanged(command);
        }

        private void OnTouchCommandChanged(IReactiveCommand command)
        {
            if (command != null)
            {
                // The executing state is observed on the main thread because the spinner is a UI
                // element.
                command
                    .IsExecuting
                    .Where(isExecuting => _indicator != null)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(isExecuting =>
                    {
                        // For example, when execution starts the spinner runs and fades to full
                        // opacity over 350 ms; when it ends it fades out over 50 ms.
                        _indicator.IsRunning = isExecuting;
                        _indicator.FadeTo(isExecuting ? 1 : 0, isExecuting ? 350u : 50u);
                    });
            }

            if (_button == null) return;

            // Once the command is on the button, the button enables and disables itself from the
            // command's CanExecute state.
            _button.Command = (ICommand)command;
        }

        #endregion
    }
}
