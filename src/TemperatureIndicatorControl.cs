/*
 * Draws a thermometer-style indicator: a vertical scale of colored major ticks, minor ticks and
 * numeric labels, mirrored on both sides of a bar whose height tracks CurrentValue. Every property
 * other than CurrentValue routes to one handler that rebuilds the scale, resizes the bar and
 * reapplies the unit display, while CurrentValue only resizes the bar. OnApplyTemplate fetches the
 * named parts and performs the first draw, with the scale built by code into the scaleGrid part.
 * DrawScale leaves in MaximumScaleMark the offset of the top labeled tick, and AnimateBargraph
 * maps values to heights from that offset. Changes that arrive before initialization or while
 * hidden are dropped; the control redraws when it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace TemperatureIndicator
{
    /// <summary>
    /// The template is expected to supply these named parts.
    /// </summary>
    [TemplatePart(Name = "scaleGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "Bargraph", Type = typeof(Rectangle))]
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Grid))]
    [TemplatePart(Name = "UnitText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "Border", Type = typeof(Path))]
    [TemplatePart(Name = "IndicatorBorder", Type = typeof(Path))]
    [TemplatePart(Name = "UnitFrame", Type = typeof(Path))]
    public class TemperatureIndicatorControl : Control
    {
        private Grid rootGrid;
        /// <summary>
        /// Template part that DrawScale empties and refills with tick rectangles and labels on
        /// every redraw.
        /// </summary>
        private Grid scaleGrid;

        /// <summary>
        /// Vertical offset of the highest labeled major tick, written by DrawScale and read by
        /// AnimateBargraph to scale the bar; it is 0 until a labeled tick has been drawn.
        /// </summary>
        double MaximumScaleMark;
        /// <summary>
        /// These parts are fetched in OnApplyTemplate with "as", so each stays null if the template
        /// lacks it or supplies another type.
        /// </summary>
        Path myUnitFrame;
        TextBlock myUnitText;
        Rectangle myBargraph;
        Path myIndicatorBorder;


        // Create the DependencyProperty as a static read-only property of the owner class. 
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register
                ("CurrentValue", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(double.MinValue, OnCurrentValuePropertyChanged));

        /// <summary>
        /// Defaults to double.MinValue; changing it resizes only the bar and reuses the scale from
        /// the last DrawScale.
        /// </summary>
        public double CurrentValue
        {
            get
            {
                return (double)GetValue(CurrentValueProperty);
            }
            set
            {
                SetValue(CurrentValueProperty, value);
            }
        }

        /// <summary>
        /// Value printed at the bottom major tick; a CurrentValue equal to it gives the bar its
        /// base height of 4.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register
                ("MinValue", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(double.MinValue, OnBackgroundPropertyChanged));

        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }


        /// <summary>
        /// Upper end of the labeled range; a label whose rounded value exceeds it is not drawn.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
           DependencyProperty.Register
               ("MaxValue", typeof(double), typeof(TemperatureIndicatorControl),
               new PropertyMetadata(double.MaxValue, OnBackgroundPropertyChanged));

        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }


        /// <summary>
        /// Number of intervals between major ticks, so DrawScale draws this count plus one ticks
        /// over 170 units. It is registered without a default, so it is 0 until set, and so are the
        /// other properties below that have no default.
        /// </summary>
        public static readonly DependencyProperty MajorDivisionCountProperty =
            DependencyProperty.Register
                ("MajorDivisionsCount", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public double MajorDivisionsCount
        {
            get
            {
                return (double)GetValue(MajorDivisionCountProperty);
            }
            set
            {
                SetValue(MajorDivisionCountProperty, value);
            }
        }


        /// <summary>
        /// Minor ticks placed inside each major interval; 0 draws none.
        /// </summary>
        public static readonly DependencyProperty MinorDivisionCountProperty =
            DependencyProperty.Register
                ("MinorDivisionsCount", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public double MinorDivisionsCount
        {
            get
            {
                return (double)GetValue(MinorDivisionCountProperty);
            }
            set
            {
                SetValue(MinorDivisionCountProperty, value);
            }
        }


        /// <summary>
        /// Both mirrored major tick rectangles take this size, and its Width also pushes the labels
        /// outward.
        /// </summary>
        public static readonly DependencyProperty MajorTickSizeProperty =
            DependencyProperty.Register
                ("MajorTickSize", typeof(Size), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Size MajorTickSize
        {
            get
            {
                return (Size)GetValue(MajorTickSizeProperty);
            }
            set
            {
                SetValue(MajorTickSizeProperty, value);
            }
        }


        public static readonly DependencyProperty MinorTickSizeProperty =
            DependencyProperty.Register
                ("MinorTickSize", typeof(Size), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Size MinorTickSize
        {
            get
            {
                return (Size)GetValue(MinorTickSizeProperty);
            }
            set
            {
                SetValue(MinorTickSizeProperty, value);
            }
        }


        /// <summary>
        /// Extra horizontal gap between the major ticks and their labels.
        /// </summary>
        public static readonly DependencyProperty ScaleLetteringDistanceProperty =
            DependencyProperty.Register
                ("ScaleLetteringDistance", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public double ScaleLetteringDistance
        {
            get
            {
                return (double)GetValue(ScaleLetteringDistanceProperty);
            }
            set
            {
                SetValue(ScaleLetteringDistanceProperty, value);
            }
        }


        /// <summary>
        /// Horizontal gap from the center to the ticks on each side, also added to the label
        /// offsets.
        /// </summary>
        public static readonly DependencyProperty IndicatorScaleDistanceProperty =
            DependencyProperty.Register
                ("IndicatorScaleDistance", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public double IndicatorScaleDistance {
            get
            {
                return (double)GetValue(IndicatorScaleDistanceProperty);
            }
            set
            {
                SetValue(IndicatorScaleDistanceProperty, value);
            }
        }


        /// <summary>
        /// A label is drawn on every major tick whose index is a multiple of this value. With 0,
        /// the double remainder is NaN, so no labels are drawn and MaximumScaleMark keeps its
        /// previous value.
        /// </summary>
        public static readonly DependencyProperty ScaleLetteringPositionProperty =
            DependencyProperty.Register
                ("ScaleLetteringPosition", typeof(short), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public short ScaleLetteringPosition
        {
            get
            {
                return (short)GetValue(ScaleLetteringPositionProperty);
            }
            set
            {
                SetValue(ScaleLetteringPositionProperty, value);
            }
        }


        public static readonly DependencyProperty ScaleFontSizeProperty =
            DependencyProperty.Register
                ("ScaleFontSize", typeof(double), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public double ScaleFontSize
        {
            get
            {
                return (double)GetValue(ScaleFontSizeProperty);
            }
            set
            {
                SetValue(ScaleFontSizeProperty, value);
            }
        }


        /// <summary>
        /// Foreground of every scale label.
        /// </summary>
        public static readonly DependencyProperty ScaleFontColorProperty =
            DependencyProperty.Register
                ("ScaleFontColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color ScaleFontColor
        {
            get
            {
                return (Color)GetValue(ScaleFontColorProperty);
            }
            set
            {
                SetValue(ScaleFontColorProperty, value);
            }
        }


        /// <summary>
        /// Font applied to the scale labels.
        /// </summary>
        public static readonly DependencyProperty ElementFontFamilyProperty =
            DependencyProperty.Register
                ("ElementFontFamily", typeof(FontFamily), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public FontFamily ElementFontFamily
        {
            get
            {
                return (FontFamily)GetValue(ElementFontFamilyProperty);
            }
            set
            {
                SetValue(ElementFontFamilyProperty, value);
            }
        }


        public static readonly DependencyProperty ElementBackgroundBrushProperty =
            DependencyProperty.Register
                ("ElementBackgroundBrush", typeof(Brush), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Brush ElementBackgroundBrush
        {
            get
            {
                return (Brush)GetValue(ElementBackgroundBrushProperty);
            }
            set
            {
                SetValue(ElementBackgroundBrushProperty, value);
            }
        }


        public static readonly DependencyProperty ElementBorderBrushProperty =
            DependencyProperty.Register
                ("ElementBorderBrush", typeof(Brush), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Brush ElementBorderBrush
        {
            get
            {
                return (Brush)GetValue(ElementBorderBrushProperty);
            }
            set
            {
                SetValue(ElementBorderBrushProperty, value);
            }
        }



        /// <summary>
        /// Fill of the bar, applied by DrawElementStyle on each full redraw.
        /// </summary>
        public static readonly DependencyProperty IndicatorColorProperty =
            DependencyProperty.Register
                ("IndicatorColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color IndicatorColor
        {
            get
            {
                return (Color)GetValue(IndicatorColorProperty);
            }
            set
            {
                SetValue(IndicatorColorProperty, value);
            }
        }


        /// <summary>
        /// Stroke of the IndicatorBorder part.
        /// </summary>
        public static readonly DependencyProperty IndicatorBorderColorProperty =
            DependencyProperty.Register
                ("IndicatorBorderColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color IndicatorBorderColor
        {
            get
            {
                return (Color)GetValue(IndicatorBorderColorProperty);
            }
            set
            {
                SetValue(IndicatorBorderColorProperty, value);
            }
        }


        /// <summary>
        /// Color of the bottom major tick (index 0); GetScaleGradientColor blends from it toward
        /// TickPositivColor at the top tick.
        /// </summary>
        public static readonly DependencyProperty TickNegativColorProperty =
            DependencyProperty.Register
                ("TickNegativColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color TickNegativColor
        {
            get
            {
                return (Color)GetValue(TickNegativColorProperty);
            }
            set
            {
                SetValue(TickNegativColorProperty, value);
            }
        }


        public static readonly DependencyProperty TickPositivColorProperty =
            DependencyProperty.Register
                ("TickPositivColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color TickPositivColor
        {
            get
            {
                return (Color)GetValue(TickPositivColorProperty);
            }
            set
            {
                SetValue(TickPositivColorProperty, value);
            }
        }



        /// <summary>
        /// One color shared by every minor tick; minor ticks take no part in the gradient.
        /// </summary>
        public static readonly DependencyProperty MinorTickColorProperty =
            DependencyProperty.Register
                ("MinorTickColor", typeof(Color), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Color MinorTickColor
        {
            get
            {
                return (Color)GetValue(MinorTickColorProperty);
            }
            set
            {
                SetValue(MinorTickColorProperty, value);
            }
        }

        /// <summary>
        /// Text shown in the UnitText part for the Unit and SmallFrame styles.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
           DependencyProperty.Register
               ("Unit", typeof(string), typeof(TemperatureIndicatorControl),
               new PropertyMetadata(OnBackgroundPropertyChanged));

        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
            }
        }

        public static readonly DependencyProperty ElementGlasReflectionProperty =
            DependencyProperty.Register
                ("ElementGlasReflection", typeof(Visibility), typeof(TemperatureIndicatorControl),
                new PropertyMetadata(OnBackgroundPropertyChanged));

        public Visibility ElementGlasReflection
        {
            get
            {
                return (Visibility)GetValue(ElementGlasReflectionProperty);
            }
            set
            {
                SetValue(ElementGlasReflectionProperty, value);
            }
        }

       /// <summary>
       /// Selects what DrawElementStyle shows: None hides the frame and the text, Unit shows only
       /// the text, and SmallFrame shows both.
       /// </summary>
       public enum DisplayStyle
        {
            None,
            Unit,
            SmallFrame,
        }

        /// <summary>
        /// Unset, it holds the enum's zero value, None.
        /// </summary>
        public static readonly DependencyProperty ElementStyleProperty =
           DependencyProperty.Register
               ("ElementStyle", typeof(DisplayStyle), typeof(TemperatureIndicatorControl),
               new PropertyMetadata(OnBackgroundPropertyChanged));

        public DisplayStyle ElementStyle
        {
            get
            {
                return (DisplayStyle) GetValue(ElementStyleProperty);
            }
            set
            {
                SetValue(ElementStyleProperty, value);
            }
        }

        public TemperatureIndicatorControl()
        {
            // IsVisibleChanged supplies DependencyPropertyChangedEventArgs, so the full-redraw
            // handler can serve it directly. On becoming hidden the visibility guard returns at
            // once; on becoming visible the control redraws.
            IsVisibleChanged += (sender, e) => OnBackgroundPropertyChanged(e);
        }

        static TemperatureIndicatorControl()
        {
            // Makes the control look up a default style keyed by its own type, which supplies the
            // template holding the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TemperatureIndicatorControl), new FrameworkPropertyMetadata(typeof(TemperatureIndicatorControl)));
        }

        /// <summary>
        /// Static change callbacks forward to virtual instance methods so that subclasses can
        /// override the reaction.
        /// </summary>
        private static void OnCurrentValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bargraphControl = d as TemperatureIndicatorControl;
            bargraphControl.OnCurrentValueChanged(e);
        }

        private static void OnBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bargraphControl = d as TemperatureIndicatorControl;
            bargraphControl.OnBackgroundPropertyChanged(e);
        }

        /// <summary>
        /// Skipped until the control is initialised and visible; OnApplyTemplate performs the first
        /// draw instead, and IsVisibleChanged redraws once the control is shown again. A redraw
        /// needs all three steps: DrawScale sets MaximumScaleMark, which AnimateBargraph reads.
        /// </summary>
        virtual public void OnBackgroundPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsInitialized || !this.IsVisible)
                return;

            // Redraw the scale
            try
            {
                DrawScale();
                AnimateBargraph(CurrentValue);
                DrawElementStyle();
            }
            catch (NullReferenceException)
            {
            }
        
        }

        /// <summary>
        /// Same guard as the full redraw, but it only resizes the bar against the scale from the
        /// last DrawScale.
        /// </summary>
        virtual public void OnCurrentValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsInitialized || !this.IsVisible)
                return;

            try
            {
                AnimateBargraph(CurrentValue);
            }
            catch (NullReferenceException)
            {
            }
        }

        virtual public void OnMaxValueChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public static bool IsWPFControl()
        {
            return true;
        }

        /// <summary>
        /// Parts are fetched before any drawing because every draw step writes to them; a new
        /// template therefore also gets a full draw even while hidden.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // retrieve the root grid
            rootGrid = this.GetTemplateChild("LayoutRoot") as Grid;
            scaleGrid = this.GetTemplateChild("scaleGrid") as Grid;
            myBargraph = this.GetTemplateChild("Bargraph") as Rectangle;
            myIndicatorBorder = this.GetTemplateChild("IndicatorBorder") as Path;
            myUnitFrame = this.GetTemplateChild("UnitFrame") as Path;
            myUnitText = this.GetTemplateChild("UnitText") as TextBlock;
            // As in the change handlers, only a missing part's NullReferenceException is discarded.
            try
            {
                DrawScale();
                AnimateBargraph(CurrentValue);
                DrawElementStyle();
            }
            catch (NullReferenceException)
            {

            }
        }

        /// <summary>
        /// Brushes are rebuilt from the current colors on every call, so color changes take effect
        /// only through a full redraw.
        /// </summary>
        private void DrawElementStyle()
        {
            myIndicatorBorder.Stroke = new SolidColorBrush(this.IndicatorBorderColor);
            myBargraph.Fill = new SolidColorBrush(this.IndicatorColor);
            // The default branch covers None and any other enum value.
            switch (ElementStyle)
            {
                case DisplayStyle.Unit:
                    // Hidden, unlike Collapsed, keeps the part's layout space.
                    myUnitFrame.Visibility = Visibility.Hidden;
                    myUnitText.Visibility = Visibility.Visible;
                    myUnitText.Text = Unit;
                    break;
                case DisplayStyle.SmallFrame:
                    myUnitFrame.Visibility = Visibility.Visible;
                    myUnitText.Visibility = Visibility.Visible;
                    myUnitText.Text = Unit;
                    break;
                default:
                    myUnitFrame.Visibility = Visibility.Hidden;
                    myUnitText.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the whole scale inside a 170-unit span and records MaximumScaleMark. Each major
        /// tick is drawn as a left and right pair sharing one transform, with labels on selected
        /// ticks and minor ticks between neighbors.
        /// </summary>
        private void DrawScale()
        {
            // Without the clear, each redraw would stack new ticks on top of the old ones.
            scaleGrid.Children.Clear();

            // Draw the scale
            scaleGrid.HorizontalAlignment = HorizontalAlignment.Center;
            scaleGrid.VerticalAlignment = VerticalAlignment.Center;
                
            // The bound is inclusive, so there are MajorDivisionsCount + 1 major ticks; with the
            // default 0 only the tick at index 0 is drawn.
            for (double majorTickIndex = 0; majorTickIndex <= MajorDivisionsCount; majorTickIndex++)
                {
                    Rectangle myMajorTickLeft = new Rectangle();
                    myMajorTickLeft.Height = MajorTickSize.Height;
                    myMajorTickLeft.Width = MajorTickSize.Width;
                    // The tick color is interpolated by index, so the bottom tick gets
                    // TickNegativColor and the top tick gets TickPositivColor.
                    myMajorTickLeft.Fill = new SolidColorBrush(GetScaleGradientColor(majorTickIndex));


                    Rectangle myMajorTickRight = new Rectangle();
                    myMajorTickRight.Height = MajorTickSize.Height;
                    myMajorTickRight.Width = MajorTickSize.Width;
                    myMajorTickRight.Fill = new SolidColorBrush(GetScaleGradientColor(majorTickIndex));

                    TransformGroup majorTickTransformer = new TransformGroup();


                    TranslateTransform majorTranslator = new TranslateTransform();
                    // Negative Y moves upward. With 5 divisions the step is 34: index 0 sits at 75
                    // and index 5 at -95, giving a scale from 75 below center to 95 above.
                    majorTranslator.Y = 75 + (-1 * majorTickIndex * (170 / (MajorDivisionsCount)));


                    majorTickTransformer.Children.Add(majorTranslator);

                    // The grid centers each child, so an asymmetric margin shifts the left tick
                    // left and the right tick right of the bar by the gap plus one tick width.
                    myMajorTickLeft.Margin = new Thickness(0, 0, IndicatorScaleDistance + myMajorTickLeft.Width, 0);
                    myMajorTickRight.Margin = new Thickness(IndicatorScaleDistance + myMajorTickRight.Width, 0, 0, 0);


                    myMajorTickLeft.RenderTransform = majorTickTransformer;
                    // Both ticks and any labels on this row share one transform instance, so they
                    // move together.
                    myMajorTickRight.RenderTransform = majorTickTransformer;

                    scaleGrid.Children.Add(myMajorTickRight);
                    scaleGrid.Children.Add(myMajorTickLeft);

                    // majorTickIndex is a double and the remainder is taken in double arithmetic;
                    // e.g. position 2 labels indices 0, 2, 4 and so on.
                    if (majorTickIndex % ScaleLetteringPosition == 0)
                    {
                        // Example: MinValue -20, MaxValue 40, 6 divisions, position 2 gives 3
                        // steps of 20, so the labels read -20, 0, 20, 40 at indices 0, 2, 4, 6.
                        double scaleLetteringSteps = Math.Floor(MajorDivisionsCount / (ScaleLetteringPosition));
                        double valueScaleLettering = (MaxValue - MinValue) / scaleLetteringSteps;
                        // The rounded label can exceed a fractional MaxValue. With MinValue 0,
                        // MaxValue 49.6, 6 divisions and position 2, index 6 gives 49.6, which
                        // rounds to 50, so that label and its MaximumScaleMark update are skipped.
                        if (Math.Round(MinValue + Math.Floor(majorTickIndex / ScaleLetteringPosition) * valueScaleLettering) <= MaxValue)
                        {
                            TextBlock myValueLeft = new TextBlock();
                            // Labels are 40 wide and twice the font size high; right alignment
                            // keeps the left-hand numbers flush against the scale.
                            myValueLeft.Height = 2 * ScaleFontSize;
                            myValueLeft.Width = 40;
                            myValueLeft.Foreground = new SolidColorBrush(ScaleFontColor);
                            myValueLeft.TextAlignment = TextAlignment.Right;
                            myValueLeft.FontWeight = FontWeights.Bold;
                            myValueLeft.FontSize = ScaleFontSize;
                            myValueLeft.FontFamily = ElementFontFamily;
                            myValueLeft.Text = Math.Round(MinValue + Math.Floor(majorTickIndex / ScaleLetteringPosition) * valueScaleLettering).ToString();


                            TextBlock myValueRight = new TextBlock();
                            myValueRight.Height = 2 * ScaleFontSize;
                            myValueRight.Width = 40;
                            myValueRight.Foreground = new SolidColorBrush(ScaleFontColor);
                            myValueRight.TextAlignment = TextAlignment.Left;
                            myValueRight.FontWeight = FontWeights.Bold;
                            myValueRight.FontSize = ScaleFontSize;
                            myValueRight.FontFamily = ElementFontFamily;
                            myValueRight.Text = Math.Round(MinValue + Math.Floor(majorTickIndex / ScaleLetteringPosition) * valueScaleLettering).ToString();

                            // Labels sit beyond the ticks by the gap, the lettering distance, half
                            // the label width and one major tick width. The top margin of half the
                            // height minus 3 nudges the text to line up with its tick.
                            myValueLeft.Margin = new Thickness(0, myValueLeft.Height / 2 - 3, IndicatorScaleDistance + ScaleLetteringDistance + myValueLeft.Width / 2 + MajorTickSize.Width, 0);
                            myValueRight.Margin = new Thickness(IndicatorScaleDistance + ScaleLetteringDistance + myValueLeft.Width / 2 + MajorTickSize.Width, myValueLeft.Height / 2 - 3, 0, 0);


                            myValueLeft.RenderTransform = majorTickTransformer;
                            myValueRight.RenderTransform = majorTickTransformer;

                            scaleGrid.Children.Add(myValueLeft);
                            scaleGrid.Children.Add(myValueRight);

                            // Overwritten on each labeled tick, so after the loop it holds the Y
                            // of the highest labeled tick, the point that represents the top
                            // label.
                            MaximumScaleMark = majorTranslator.Y;
                        }
                    }

                    // Minor ticks fill the interval above the current major tick, at fractions of
                    // one major step.
                    for (double minorTickIndex = 1; minorTickIndex <= this.MinorDivisionsCount; minorTickIndex++)
                    {
                        // The top major tick has no interval above it, so it gets no minor ticks.
                        if (majorTickIndex != (MajorDivisionsCount))
                        {
                            Rectangle myMinortickLeft = new Rectangle();
                            myMinortickLeft.Height = MinorTickSize.Height;
                            myMinortickLeft.Width = MinorTickSize.Width;
                            myMinortickLeft.Fill = new SolidColorBrush(MinorTickColor);


                            Rectangle myMinortickRight = new Rectangle();
                            myMinortickRight.Height = MinorTickSize.Height;
                            myMinortickRight.Width = MinorTickSize.Width;
                            myMinortickRight.Fill = new SolidColorBrush(MinorTickColor);

                            TransformGroup minortickTransformer = new TransformGroup();

                            TranslateTransform minortickTranslator = new TranslateTransform();

                            // Major step divided by minor count plus one; e.g. a step of 34 with 1
                            // minor tick puts it 17 above its major tick, halfway to the next.
                            minortickTranslator.Y = majorTranslator.Y - minorTickIndex * ((170 / (MajorDivisionsCount)) / (this.MinorDivisionsCount + 1));

                            minortickTransformer.Children.Add(minortickTranslator);


                            // Minor ticks sit closer to the bar than major ticks: the gap plus
                            // half a major tick width instead of a full width.
                            myMinortickLeft.Margin = new Thickness(0, 0, IndicatorScaleDistance + myMajorTickLeft.Width / 2, 0);
                            myMinortickRight.Margin = new Thickness(IndicatorScaleDistance + myMajorTickRight.Width / 2, 0, 0, 0);

                            myMinortickLeft.RenderTransform = minortickTransformer;
                            myMinortickRight.RenderTransform = minortickTransformer;


                            scaleGrid.Children.Add(myMinortickLeft);
                            scaleGrid.Children.Add(myMinortickRight);
                        }
                    }
                }

        }

        /// <summary>
        /// Sets the bar height linearly from bargraphValue, using the distance from the scale base
        /// (75) to MaximumScaleMark as the height of the full range. Example: MaximumScaleMark -95,
        /// MinValue -20, MaxValue 40 gives 170/60 per unit, so a value of 10 gives 85 + 4 = 89, and
        /// MaxValue gives 174.
        /// </summary>
        private void AnimateBargraph(double bargraphValue)
        {

            double vectorBarFactor = ((-1 * MaximumScaleMark + 75) / (MaxValue - MinValue));

            // The height is clamped between 0 and 174; Height takes no negative value, so a value
            // below MinValue is clamped before it is set. The constant 4 lifts the bar slightly at
            // MinValue so its bottom lies in the bulb.
            myBargraph.MaxHeight = 174;
            myBargraph.MinHeight = 0;
            myBargraph.Height = Math.Max(0, vectorBarFactor * (bargraphValue - MinValue) + 4);

        }



        /// <summary>
        /// Interpolates each channel linearly from TickNegativColor at index 0 to TickPositivColor
        /// at index MajorDivisionsCount. Example: red 0 to 200 over 4 divisions gives a step of 50,
        /// so index 2 has red 100. For indices within that range the rounded result stays between
        /// the two byte values.
        /// </summary>
        private Color GetScaleGradientColor(double i)
        {
            double deltaR = (TickPositivColor.R - TickNegativColor.R) / MajorDivisionsCount;
            double deltaG = (TickPositivColor.G - TickNegativColor.G) / MajorDivisionsCount;
            double deltaB = (TickPositivColor.B - TickNegativColor.B) / MajorDivisionsCount;
            return Color.FromRgb(Convert.ToByte(Math.Round(TickNegativColor.R + i * deltaR)), Convert.ToByte(Math.Round(TickNegativColor.G + i * deltaG)), Convert.ToByte(Math.Round((TickNegativColor.B + i * deltaB))));
        }

    }
}
