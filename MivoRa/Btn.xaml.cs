/*
 * Defines three WPF button subclasses that turn off keyboard focus and expose string, number,
 * brush and image-source dependency properties for a style or template to bind to. The radio
 * button counts clicks in a public field and sets IsDoubleChecked on every second click. It clears
 * that flag when unchecked, when focus is lost and once after first loading. The toggle button
 * clears its checked state when it loses focus. None of the classes reads its own label, image or
 * circle properties; they only store them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MivoRa
{
    // 라디오버튼 테마
    public class RadioBtn : RadioButton
    {
        /// <summary>
        /// True only when an even number of clicks has followed the last reset of checkCount to 0.
        /// OnClick, OnUnchecked, OnLostFocus and the Loaded handler all write it.
        /// </summary>
        public bool IsDoubleChecked
        {
            get { return (bool)GetValue(IsDoubleCheckedProperty); }
            set { SetValue(IsDoubleCheckedProperty, value); }
        }

        /// <summary>
        /// Registered with a false default and a change callback whose body is empty, so a change
        /// runs no extra logic here.
        /// </summary>
        public static readonly DependencyProperty IsDoubleCheckedProperty =
            DependencyProperty.Register("IsDoubleChecked", typeof(bool), typeof(RadioBtn),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDoubleCheckedChanged)));

        private static void OnDoubleCheckedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) { }

        /// <summary>
        /// A public field rather than a dependency property, so styles and bindings cannot observe
        /// it. The methods below only ever store 0 or 1 in it.
        /// </summary>
        public int checkCount = 0;
        public RadioBtn()
        {
            Focusable = false; // 포커스 피단장
            // Declared as null first so the lambda can refer to its own variable and remove
            // itself. Without this, the reset would repeat on every Loaded event, and WPF raises
            // Loaded again whenever the element is re-added to a visual tree.
            RoutedEventHandler loadedEventHandler = null;
            loadedEventHandler = new RoutedEventHandler((sender, args) =>
            {
                // 이벤트 핸들러를 해제하고, 초기화
                this.Loaded -= loadedEventHandler;
                // Stores a local false on first load, overriding whatever value the flag held
                // before loading.
                IsDoubleChecked = false;
            });
            this.Loaded += loadedEventHandler;
        }

        protected override void OnClick()
        {
            // Alternates between 1 and 0. From 0, the first click gives 1 and false, the second
            // gives 0 and true, and the third gives 1 and false again.
            checkCount = (checkCount + 1) % 2;
            if (checkCount == 0)
                IsDoubleChecked = true;
            else IsDoubleChecked = false;
            // Runs after the flag is updated, so Click and Checked handlers raised by the base
            // class already see the new IsDoubleChecked value.
            base.OnClick();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            // Resets to the state before any click, so the next click yields (0+1)%2 = 1 and
            // leaves the flag false. This also runs when another radio button in the same group
            // becomes checked.
            checkCount = 0;
            IsDoubleChecked = false;
            base.OnUnchecked(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Sets 1 rather than 0, so the next click computes (1+1)%2 = 0 and sets
            // IsDoubleChecked to true.
            checkCount = 1;
            IsDoubleChecked = false;
            base.OnLostFocus(e);
        }

        /// <summary>
        /// No metadata is given, so the default is null. The same holds for the other string
        /// properties in this file.
        /// </summary>
        public static readonly DependencyProperty ImgPathProperty
           = DependencyProperty.Register("ImgPath", typeof(string), typeof(RadioBtn));
        public string ImgPath
        {
            get { return (string)GetValue(ImgPathProperty); }
            set { SetValue(ImgPathProperty, value); }
        }

        public static readonly DependencyProperty LabelTextProperty
           = DependencyProperty.Register("LabelText", typeof(string), typeof(RadioBtn));
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly DependencyProperty OnImgPathProperty
           = DependencyProperty.Register("OnImgPath", typeof(string), typeof(RadioBtn));
        public string OnImgPath
        {
            get { return (string)GetValue(OnImgPathProperty); }
            set { SetValue(OnImgPathProperty, value); }
        }

        public static readonly DependencyProperty OffImgPathProperty
           = DependencyProperty.Register("OffImgPath", typeof(string), typeof(RadioBtn));
        public string OffImgPath
        {
            get { return (string)GetValue(OffImgPathProperty); }
            set { SetValue(OffImgPathProperty, value); }
        }

        /// <summary>
        /// Held as strings rather than Brush values, unlike ToggleBtn.BoardBrush.
        /// </summary>
        public static readonly DependencyProperty CircleStrokeProperty
           = DependencyProperty.Register("CircleStroke", typeof(string), typeof(RadioBtn));
        public string CircleStroke
        {
            get { return (string)GetValue(CircleStrokeProperty); }
            set { SetValue(CircleStrokeProperty, value); }
        }

        public static readonly DependencyProperty CircleColorProperty
           = DependencyProperty.Register("CircleColor", typeof(string), typeof(RadioBtn));
        public string CircleColor
        {
            get { return (string)GetValue(CircleColorProperty); }
            set { SetValue(CircleColorProperty, value); }
        }

        /// <summary>
        /// Registered as long with no metadata, so the default is 0, as it is for CircleRadius.
        /// </summary>
        public static readonly DependencyProperty BorderHeightProperty
           = DependencyProperty.Register("BorderHeight", typeof(long), typeof(RadioBtn));
        public long BorderHeight
        {
            get { return (long)GetValue(BorderHeightProperty); }
            set { SetValue(BorderHeightProperty, value); }
        }

        public static readonly DependencyProperty CircleRadiusProperty
           = DependencyProperty.Register("CircleRadius", typeof(long), typeof(RadioBtn));
        public long CircleRadius
        {
            get { return (long)GetValue(CircleRadiusProperty); }
            set { SetValue(CircleRadiusProperty, value); }
        }
    }

    // 토글버튼 테마
    public class ToggleBtn : ToggleButton
    {
        public ToggleBtn() : base()
        {
            // Keyboard focus is turned off here, as in the other two classes.
            Focusable = false; // 포커스 피단장
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Losing focus always unchecks the toggle, which raises Unchecked if it was checked
            // before.
            IsChecked = false;
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Each class registers its own ImgPath with itself as owner. The names repeat across
        /// classes but are separate DependencyProperty instances, so a setter for RadioBtn.ImgPath
        /// does not apply to ToggleBtn.
        /// </summary>
        public static readonly DependencyProperty ImgPathProperty
                = DependencyProperty.Register("ImgPath", typeof(string), typeof(ToggleBtn));
        public string ImgPath
        {
            get { return (string)GetValue(ImgPathProperty); }
            set { SetValue(ImgPathProperty, value); }
        }

        public static readonly DependencyProperty LabelTextProperty
           = DependencyProperty.Register("LabelText", typeof(string), typeof(ToggleBtn));
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly DependencyProperty OnImgPathProperty
           = DependencyProperty.Register("OnImgPath", typeof(string), typeof(ToggleBtn));
        public string OnImgPath
        {
            get { return (string)GetValue(OnImgPathProperty); }
            set { SetValue(OnImgPathProperty, value); }
        }

        public static readonly DependencyProperty OffImgPathProperty
           = DependencyProperty.Register("OffImgPath", typeof(string), typeof(ToggleBtn));
        public string OffImgPath
        {
            get { return (string)GetValue(OffImgPathProperty); }
            set { SetValue(OffImgPathProperty, value); }
        }

        /// <summary>
        /// A second pair of image paths kept apart from OnImgPath and OffImgPath. No code here
        /// chooses between the two pairs.
        /// </summary>
        public static readonly DependencyProperty ToggleOnImgPathProperty
           = DependencyProperty.Register("ToggleOnImgPath", typeof(string), typeof(ToggleBtn));
        public string ToggleOnImgPath
        {
            get { return (string)GetValue(ToggleOnImgPathProperty); }
            set { SetValue(ToggleOnImgPathProperty, value); }
        }

        public static readonly DependencyProperty ToggleOffImgPathProperty
           = DependencyProperty.Register("ToggleOffImgPath", typeof(string), typeof(ToggleBtn));
        public string ToggleOffImgPath
        {
            get { return (string)GetValue(ToggleOffImgPathProperty); }
            set { SetValue(ToggleOffImgPathProperty, value); }
        }

        public static readonly DependencyProperty CircleStrokeProperty
           = DependencyProperty.Register("CircleStroke", typeof(string), typeof(ToggleBtn));
        public string CircleStroke
        {
            get { return (string)GetValue(CircleStrokeProperty); }
            set { SetValue(CircleStrokeProperty, value); }
        }

        public static readonly DependencyProperty CircleColorProperty
           = DependencyProperty.Register("CircleColor", typeof(string), typeof(ToggleBtn));
        public string CircleColor
        {
            get { return (string)GetValue(CircleColorProperty); }
            set { SetValue(CircleColorProperty, value); }
        }

        /// <summary>
        /// Typed as Brush, unlike the string-typed circle properties, and null until set.
        /// </summary>
        public static readonly DependencyProperty BoardBrushProperty
           = DependencyProperty.Register("BoardBrush", typeof(Brush), typeof(ToggleBtn));
        public Brush BoardBrush
        {
            get { return (Brush)GetValue(BoardBrushProperty); }
            set { SetValue(BoardBrushProperty, value); }
        }

    }

    // 일반버튼 테마
    public class NormalBtn : Button
    {
        /// <summary>
        /// Disables focus like the other classes but has no focus-loss override and no checked
        /// state, since Button does not toggle.
        /// </summary>
        public NormalBtn() : base()
        {
            this.Focusable = false;
        }

        public static readonly DependencyProperty ImgPathProperty
                = DependencyProperty.Register("ImgPath", typeof(string), typeof(NormalBtn));
        public string ImgPath
        {
            get { return (string)GetValue(ImgPathProperty); }
            set { SetValue(ImgPathProperty, value); }
        }

        public static readonly DependencyProperty LabelTextProperty
           = DependencyProperty.Register("LabelText", typeof(string), typeof(NormalBtn));
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly DependencyProperty OnImgPathProperty
           = DependencyProperty.Register("OnImgPath", typeof(string), typeof(NormalBtn));
        public string OnImgPath
        {
            get { return (string)GetValue(OnImgPathProperty); }
            set { SetValue(OnImgPathProperty, value); }
        }

        public static readonly DependencyProperty OffImgPathProperty
           = DependencyProperty.Register("OffImgPath", typeof(string), typeof(NormalBtn));
        public string OffImgPath
        {
            get { return (string)GetValue(OffImgPathProperty); }
            set { SetValue(OffImgPathProperty, value); }
        }

        /// <summary>
        /// Holds an ImageSource next to the string paths. The path and source properties are
        /// independent, and nothing here keeps them in sync.
        /// </summary>
        public static readonly DependencyProperty OnImgSourceProperty
           = DependencyProperty.Register("OnImgSource", typeof(ImageSource), typeof(NormalBtn));
        public ImageSource OnImgSource
        {
            get { return (ImageSource)GetValue(OnImgSourceProperty); }
            set { SetValue(OnImgSourceProperty, value); }
        }

        public static readonly DependencyProperty OffImgSourceProperty
           = DependencyProperty.Register("OffImgSource", typeof(ImageSource), typeof(NormalBtn));
        public ImageSource OffImgSource
        {
            get { return (ImageSource)GetValue(OffImgSourceProperty); }
            set { SetValue(OffImgSourceProperty, value); }
        }

    }
}
