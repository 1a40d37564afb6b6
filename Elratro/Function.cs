/*
 * Static WPF helpers that animate an element's opacity, size, render scale and margin, load
 * bitmaps from disk or a URI, and provide small path and angle utilities. Each animation method
 * builds new animation objects and starts them in one of two ways: with BeginAnimation on the
 * element or its transform, or inside a new Storyboard begun on the element. An optional
 * EventHandler is hooked to one child animation's Completed event. The scaling helpers first
 * replace RenderTransform with a new ScaleTransform, which discards any transform set earlier,
 * including the MatrixTransform that ThicknessAnito_Rotate expects. The image loaders refuse to
 * load above a process memory threshold and fall back to SwapImage when reading the file fails,
 * and the class holds no fields, so calls share no state beyond the elements passed in.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Elratro
{
    /*
     *이미지 불러오기 관련 함수.
     *페이드인 관련 함수.
     */
    class Function
    {

        #region 트랜지션 애니매이션 관련
        //애니메이션 사라지기
        public static void Hide_Ani(UIElement p_Ui, double p_fTime, EventHandler handler = null)
        {
            // No From is set, so the fade starts from the element's current opacity, whether
            // animated or not; an element at 0.4 still takes the full p_fTime to reach 0.
            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = 0;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            // The handler runs once the opacity has reached 0; passing null just leaves the
            // animation without a callback.
            if (handler != null)
                _DoubleAnicontrol.Completed += handler;

            // A new animation on Opacity replaces any running opacity animation on the element,
            // and the end value is held afterwards, so a later direct Opacity assignment stays
            // hidden until the animation is cleared or replaced.
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }
        //애니메이션 나타나기
        public static void Show_Ani(UIElement p_Ui, double p_fTime, EventHandler handler = null)
        {
            var _DoubleAnicontrol = new DoubleAnimation();
            // This mirrors Hide_Ani toward full opacity, again starting from whatever opacity the
            // element currently shows.
            _DoubleAnicontrol.To = 1;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            if (handler != null)
                _DoubleAnicontrol.Completed += handler;


            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        //투명도 애니메이션
        public static void Opacity_Ani(UIElement p_Ui, double _op, double p_fTime)
        {
            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = _op;

            // Acceleration and deceleration ratios must add up to at most 1 or WPF throws; here
            // 10% of the time speeds up and the other 90% slows down, so the value moves quickly
            // at first and eases into _op.
            _DoubleAnicontrol.AccelerationRatio = .1;
            _DoubleAnicontrol.DecelerationRatio = .9;
            // SpeedRatio 1 leaves the timing as given, so the fade takes exactly p_fTime seconds.
            _DoubleAnicontrol.SpeedRatio = 1;

            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        /// <summary>
        /// This uses the same eased curve as Opacity_Ani with a fixed target of 1 and no completion
        /// callback.
        /// </summary>
        public static void Show_Slow_Ani(UIElement p_Ui, double p_fTime)
        {
            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = 1;
            _DoubleAnicontrol.AccelerationRatio = .1;
            _DoubleAnicontrol.DecelerationRatio = .9;
            _DoubleAnicontrol.SpeedRatio = 1;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        //애니메이션 나타나기
        public static void Show_Ani_ZeroToOne(UIElement p_Ui, double p_fTime, EventHandler handler = null)
        {
            var _DoubleAnicontrol = new DoubleAnimation();
            // Setting From makes the element become fully transparent at the start, even if it was
            // visible, so unlike Show_Ani the fade always covers the whole 0 to 1 range.
            _DoubleAnicontrol.From = 0;
            _DoubleAnicontrol.To = 1;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            if (handler != null)
                _DoubleAnicontrol.Completed += handler;


            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        #endregion

        #region 크기 조절 트랜지션

        public static void Width_Height_Ani(UIElement p_Ui, double _width, double _height, EventHandler handler)
        {
            var _DoubleAnicontrol_width = new DoubleAnimation();
            _DoubleAnicontrol_width.To = _width;

            // "0:0:0.5" parses as hours:minutes:seconds, giving half a second.
            _DoubleAnicontrol_width.Duration = new Duration(TimeSpan.Parse("0:0:0.5"));
            var _DoubleAnicontrol_height = new DoubleAnimation();
            _DoubleAnicontrol_height.To = _height;

            _DoubleAnicontrol_height.Duration = new Duration(TimeSpan.Parse("0:0:0.5"));
            // The handler goes only on the height animation; both animations start together and
            // last the same 0.5 s, so it fires when the resize as a whole finishes.
            if (handler != null)
            {
                _DoubleAnicontrol_height.Completed +=
                    new EventHandler(handler.Invoke);
            }

           

            // Width and Height are animated separately on the same element, and without From each
            // one starts from its current value.
            p_Ui.BeginAnimation(FrameworkElement.WidthProperty, _DoubleAnicontrol_width);
            p_Ui.BeginAnimation(FrameworkElement.HeightProperty, _DoubleAnicontrol_height);
        }



        /// <summary>
        /// This is the width-only form of the resize, with the same half-second timing and no
        /// callback.
        /// </summary>
        public static void Width_Ani(UIElement p_Ui, double _target)
        {
            var _DoubleAnicontrol_width = new DoubleAnimation();
            _DoubleAnicontrol_width.To = _target;

            _DoubleAnicontrol_width.Duration = new Duration(TimeSpan.Parse("0:0:0.5"));

            p_Ui.BeginAnimation(FrameworkElement.WidthProperty, _DoubleAnicontrol_width);
        }

        public static void Height_Ani(UIElement p_Ui, double _target)
        {
            var _DoubleAnicontrol_height = new DoubleAnimation();
            _DoubleAnicontrol_height.To = _target;

            _DoubleAnicontrol_height.Duration = new Duration(TimeSpan.Parse("0:0:0.5"));

            p_Ui.BeginAnimation(FrameworkElement.HeightProperty, _DoubleAnicontrol_height);

        }

        #endregion

        #region 쓰레기통 드래그 드랍 애니메이션

        //쓰레기통 애니메이션.
        public static void Trash_Ani(UIElement p_Ui, EventHandler handler, Point _point)
        {

            // Origin (.5, .5) makes the scale grow around the centre of the element rather than
            // its top-left corner.
            p_Ui.RenderTransformOrigin = new Point(.5, .5);
            // A new ScaleTransform replaces whatever RenderTransform the element had, so earlier
            // rotations or scales are dropped before the animation begins.
            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var _DoubleAnicontrol_X = new DoubleAnimation();
            // Both axes go from 1 to 2 in 500 ms, doubling the element's drawn size while its
            // layout size stays unchanged.
            _DoubleAnicontrol_X.From = 1;
            _DoubleAnicontrol_X.To = 2;
            _DoubleAnicontrol_X.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _DoubleAnicontrol_X);
       
            var _DoubleAnicontrol_Y = new DoubleAnimation();
            _DoubleAnicontrol_Y.From = 1;
            _DoubleAnicontrol_Y.To = 2;
            _DoubleAnicontrol_Y.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _DoubleAnicontrol_Y);
        
            // The fade to 0 runs alongside the scale over the same 500 ms, so the element grows
            // while it vanishes.
            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = 0;
            _DoubleAnicontrol.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));
            // The handler must not be null here because its Invoke method is bound directly; the
            // callback runs when the fade has ended.
            _DoubleAnicontrol.Completed += new EventHandler(handler.Invoke);
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        #endregion

        #region 정사이즈의 트랜지션 애니매이션

        //zoom animation
        public static void ZoomAnimation(UIElement p_Ui, double p_To, float p_fTime)
        {

            // A new ScaleTransform at 1 is set just below, so X and Y always animate from 1 to
            // p_To, even if the element was scaled before.
            p_Ui.RenderTransformOrigin = new Point(.5, .5);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            // Both axes use the same p_To, which keeps the aspect ratio; for example, p_To 0.5
            // draws the element at half width and half height around its centre.
            DoubleAnicontrol_X.To = p_To;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);
          
            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.To = p_To;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);

        }

        //zoom animation
        public static void ZoomDouble(UIElement p_Ui, float p_fTime)
        {

            p_Ui.RenderTransformOrigin = new Point(.5, .5);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            DoubleAnicontrol_X.From = 1;
            DoubleAnicontrol_X.To = 1.5;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            // AutoReverse plays 1 to 1.5 and then back to 1, so the pulse lasts twice p_fTime; 0.3
            // gives 0.6 s in all.
            DoubleAnicontrol_X.AutoReverse = true;
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);
            
            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.From = 1;
            DoubleAnicontrol_Y.To = 1.5;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            DoubleAnicontrol_Y.AutoReverse = true;
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);

            // Opacity is brought to 1 at the same time, so a hidden element appears during the
            // pulse; this animation does not reverse.
            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = 1;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        //zoom animation
        public static void ZoomOut(UIElement p_Ui, float p_fTime)
        {

            p_Ui.RenderTransformOrigin = new Point(.5, .5);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            // Scaling from 0 makes the element start as a point at its centre and grow to full
            // size while it fades in.
            DoubleAnicontrol_X.From = 0;
            DoubleAnicontrol_X.To = 1;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);
            
            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.From = 0;
            DoubleAnicontrol_Y.To = 1;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);

            var _DoubleAnicontrol = new DoubleAnimation();
            _DoubleAnicontrol.To = 1;
            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            p_Ui.BeginAnimation(UIElement.OpacityProperty, _DoubleAnicontrol);
        }

        public static void ZoomIn(UIElement p_Ui, float p_fTime)
        {

            // Origin (1, 0) is the top-right corner, so shrinking keeps that corner fixed and
            // pulls the rest of the element toward it.
            p_Ui.RenderTransformOrigin = new Point(1, 0);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            // No From is set, but the transform just created starts at 1, so in effect the scale
            // goes from 1 to 0.7.
            DoubleAnicontrol_X.To = .7;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
         
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);

            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.To = .7;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);
        }


        public static void Zoommiddle(UIElement p_Ui, float p_fTime)
        {

            p_Ui.RenderTransformOrigin = new Point(.5, .5);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            DoubleAnicontrol_X.From = 1;
            // Both axes shrink from 1 to 0.45 around the centre, whatever scale the element showed
            // before.
            DoubleAnicontrol_X.To = 0.45;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
           
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);
            
            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.From = 1;
            DoubleAnicontrol_Y.To = 0.45;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            
            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);

            
        }


        public static void Zoomfull(UIElement p_Ui, float p_fTime)
        {

            p_Ui.RenderTransformOrigin = new Point(.5, .5);

            p_Ui.RenderTransform = new ScaleTransform(1, 1);

            var DoubleAnicontrol_X = new DoubleAnimation();
            // The start is fixed at half size whatever the current scale, and the element grows
            // back to full size.
            DoubleAnicontrol_X.From = 0.5;
            DoubleAnicontrol_X.To = 1;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);

            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.From = 0.5;
            DoubleAnicontrol_Y.To = 1;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            p_Ui.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);
        }

        #endregion

        #region 바꾸기.

        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAni(string p_strTargetName, Thickness p_From, Thickness p_To, FrameworkElement p_Ele)
        {

            // The storyboard looks up p_strTargetName in the name scope of p_Ele, which is passed
            // to Begin, so the target must be a named element registered in that scope.
            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.From = p_From;
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .5;
            _ThicknessAnimation.DecelerationRatio = .5;
            // No Duration is set, so the default one second applies and SpeedRatio 3 shortens it
            // to about 0.33 s; the equal .5/.5 ratios ease in for the first half and out for the
            // second.
            _ThicknessAnimation.SpeedRatio = 3;
            Storyboard.SetTargetName(_ThicknessAnimation, p_strTargetName);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }
        /// <summary>
        /// This overload targets p_Ele directly instead of by name, with a speed chosen by the
        /// caller and an optional completion callback.
        /// </summary>
        public static void ThicknessAni(Thickness p_From, Thickness p_To, FrameworkElement p_Ele, EventHandler handler, float p_fSpeed)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.From = p_From;
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            // Duration defaults to one second, so p_fSpeed sets the length: 2 gives 0.5 s and 0.5
            // gives 2 s. The .8/.2 ratios make it accelerate for most of the move and brake only
            // at the end.
            _ThicknessAnimation.SpeedRatio = p_fSpeed;

            // Completed belongs to the child animation, so the handler runs when the margin
            // animation ends.
            if (handler != null)
                _ThicknessAnimation.Completed += handler;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }



        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void Slide_Ani(FrameworkElement p_Ele, Thickness p_To, double p_opacity, double _scale_from, double _scale_to, float p_fTime, EventHandler handler)
        {
            Storyboard _S = new Storyboard();
            var _ThicknessAnimation = new ThicknessAnimation();

            // Only To is set, so the slide starts from the element's current margin.
            _ThicknessAnimation.To = p_To;

            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            _ThicknessAnimation.SpeedRatio = 1;
            // Duration is explicit here, so p_fTime seconds is the real length, and SpeedRatio 1
            // leaves it unchanged.
            _ThicknessAnimation.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            if (handler != null)
                _ThicknessAnimation.Completed += handler;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            //페이드인 애니메이션.
            var _DoubleAnicontrol = new DoubleAnimation();
            // Opacity and margin run in the same storyboard for the same time, with the fade using
            // the softer .1/.9 curve.
            _DoubleAnicontrol.To = p_opacity;

            _DoubleAnicontrol.AccelerationRatio = .1;
            _DoubleAnicontrol.DecelerationRatio = .9;
            _DoubleAnicontrol.SpeedRatio = 1;

            _DoubleAnicontrol.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));
            Storyboard.SetTarget(_DoubleAnicontrol, p_Ele);
            Storyboard.SetTargetProperty(_DoubleAnicontrol, new PropertyPath(UIElement.OpacityProperty));

            // The scale is reset to a new transform around the centre before animating, which
            // drops any earlier RenderTransform.
            p_Ele.RenderTransformOrigin = new Point(.5, .5);

            p_Ele.RenderTransform = new ScaleTransform(1, 1);



            var DoubleAnicontrol_X = new DoubleAnimation();
            DoubleAnicontrol_X.From = _scale_from;
            DoubleAnicontrol_X.To = _scale_to;
            DoubleAnicontrol_X.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            // The scale animations start directly on the transform, outside the storyboard; they
            // share p_fTime, so they end with it, but controlling the storyboard does not affect
            // them.
            p_Ele.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, DoubleAnicontrol_X);
          

            var DoubleAnicontrol_Y = new DoubleAnimation();
            DoubleAnicontrol_Y.From = _scale_from;
            DoubleAnicontrol_Y.To = _scale_to;
            DoubleAnicontrol_Y.Duration = new Duration(TimeSpan.FromSeconds(p_fTime));

            p_Ele.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, DoubleAnicontrol_Y);


            _S.Children.Add(_ThicknessAnimation);
            _S.Children.Add(_DoubleAnicontrol);

            // Begin with p_Ele as the containing object applies both child animations, and the
            // handler fires when the margin child completes.
            _S.Begin(p_Ele);
        }


        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAnito(Thickness p_To, FrameworkElement p_Ele, EventHandler handler, float p_fSpeed)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            // This slides from the current margin, so a new call continues from wherever the
            // element is drawn now, including partway through an earlier slide.
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            _ThicknessAnimation.SpeedRatio = p_fSpeed;

            if (handler != null)
                _ThicknessAnimation.Completed += handler;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }


        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAnito_time(Thickness p_To, FrameworkElement p_Ele, EventHandler handler, float p_fSpeed, System.TimeSpan _beginTime)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            _ThicknessAnimation.SpeedRatio = p_fSpeed;

            if (handler != null)
                _ThicknessAnimation.Completed += handler;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));


            //페이드인 애니메이션.
            var _DoubleAnicontrol = new DoubleAnimation();
            // From 0 makes each run fade in from fully transparent, whatever the element's opacity
            // was before.
            _DoubleAnicontrol.From = 0;
            _DoubleAnicontrol.To = 1;

            _DoubleAnicontrol.AccelerationRatio = .8;
            _DoubleAnicontrol.DecelerationRatio = .2;
            // Neither child has a Duration, so both use the default second divided by p_fSpeed and
            // finish together; p_fSpeed 4 gives 0.25 s.
            _DoubleAnicontrol.SpeedRatio = p_fSpeed;

            Storyboard.SetTarget(_DoubleAnicontrol, p_Ele);
            Storyboard.SetTargetProperty(_DoubleAnicontrol, new PropertyPath(UIElement.OpacityProperty));


            _S.Children.Add(_ThicknessAnimation);
            _S.Children.Add(_DoubleAnicontrol);
            // BeginTime delays the whole storyboard, so the slide and the fade both start
            // _beginTime after the call; passing 0.1 s, 0.2 s and so on to several elements starts
            // them one after another.
            _S.BeginTime = _beginTime;
            _S.Begin(p_Ele);
        }

        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAnito_Rotate(Thickness p_To, FrameworkElement p_Ele, EventHandler handler, float p_fSpeed, double p_rotate)
        {

            // The cast requires RenderTransform to already be a MatrixTransform; an element given
            // a ScaleTransform by the zoom helpers above would throw InvalidCastException here.
            Matrix _matrix = ((MatrixTransform)p_Ele.RenderTransform).Matrix;

            // The centre in local coordinates is mapped through the current matrix, so the
            // rotation pivots on where the centre is drawn now; a 100×50 element with an identity
            // matrix pivots on (50, 25).
            Point _pointa = new Point(p_Ele.ActualWidth / 2, p_Ele.ActualHeight / 2);
            _pointa = _matrix.Transform(_pointa);
            // Matrix is a value type, so the rotated copy must be written back to the transform to
            // take effect. The rotation applies at once and adds to earlier rotations; only the
            // margin is animated.
            _matrix.RotateAt(p_rotate, _pointa.X, _pointa.Y);
            ((MatrixTransform)p_Ele.RenderTransform).Matrix = _matrix;

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            _ThicknessAnimation.SpeedRatio = p_fSpeed;

            if (handler != null)
                _ThicknessAnimation.Completed += handler;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }

        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void RightAnito(Thickness p_To, FrameworkElement p_Ele, double p_alpha, float p_fSpeed)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            // The slide and the opacity change share the same speed ratio and the default
            // one-second duration, so they end together; p_fSpeed 2 gives 0.5 s for both.
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .8;
            _ThicknessAnimation.DecelerationRatio = .2;
            _ThicknessAnimation.SpeedRatio = p_fSpeed;

            Storyboard.SetTarget(_ThicknessAnimation, p_Ele);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);

            // Opacity is started with BeginAnimation directly rather than inside the storyboard,
            // so _S does not control it.
            var _opacity = new DoubleAnimation();

            _opacity.To = p_alpha;
            _opacity.AccelerationRatio = .8;
            _opacity.DecelerationRatio = .2;
            _opacity.SpeedRatio = p_fSpeed;

            p_Ele.BeginAnimation(UIElement.OpacityProperty, _opacity);
        }
        #endregion

        #region 매장에 노술된 객체 애니메이션


        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAni(string p_strTargetName, Thickness p_From, Thickness p_To, FrameworkElement p_Ele, Duration p_duration)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.From = p_From;
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .5;
            _ThicknessAnimation.DecelerationRatio = .5;
            _ThicknessAnimation.SpeedRatio = 3;
            // Duration is given, but SpeedRatio 3 still applies, so the move takes a third of
            // p_duration; passing 0.9 s plays it in 0.3 s.
            _ThicknessAnimation.Duration = p_duration;

            Storyboard.SetTargetName(_ThicknessAnimation, p_strTargetName);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }


        //매장에 노출 시키기 위해 이동시키는 애니메이션.
        public static void ThicknessAni(string p_strTargetName, Thickness p_From, Thickness p_To, FrameworkElement p_Ele, EventHandler handler)
        {

            Storyboard _S = new Storyboard();

            var _ThicknessAnimation = new ThicknessAnimation();

            _ThicknessAnimation.From = p_From;
            _ThicknessAnimation.To = p_To;
            _ThicknessAnimation.AccelerationRatio = .5;
            _ThicknessAnimation.DecelerationRatio = .5;
            _ThicknessAnimation.SpeedRatio = 3;
            // The handler is attached to the Completed event of the only child, so it runs after
            // the move, which lasts about 0.33 s at the default length.
            _ThicknessAnimation.Completed += handler;

            Storyboard.SetTargetName(_ThicknessAnimation, p_strTargetName);
            Storyboard.SetTargetProperty(_ThicknessAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            _S.Children.Add(_ThicknessAnimation);
            _S.Begin(p_Ele);
        }


        #endregion

        //웹에서 이미지를 불러오는 함수
        public static BitmapImage SwapImage(string src)
        {
            // The string is loaded as a relative or absolute URI, so web addresses and file paths
            // both go through here.
            try
            {
                BitmapImage _BimgMemory = new BitmapImage();
                _BimgMemory.BeginInit();

                _BimgMemory.CacheOption = BitmapCacheOption.Default;
                // IgnoreImageCache makes WPF decode the image again instead of reusing a cached
                // bitmap for the same URI, so a changed image at the same address is picked up.
                _BimgMemory.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                _BimgMemory.UriSource = new Uri(src, UriKind.RelativeOrAbsolute);
                _BimgMemory.EndInit();

                return _BimgMemory;
            }
            catch (Exception)
            {
                // Any failure while building the bitmap, such as a malformed URI, returns null
                // instead of throwing, so callers must check for null.
                return null;
            }
        }

        //file system에서 이미지 데이터 받아오기.
        public static BitmapImage FileFromImage(string _path)
        {

            BitmapImage _b_image;

            //메모리 사용량이 너무 크면 불러오지 않음.
            if (System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 > 804306688)
            {
                // When the process's private memory is above the fixed threshold, no file is
                // opened and null is returned, which callers must treat as not loaded.
                return null;
            }


            try
            {
                // FileMode.Open throws if the file is missing; that error, and any decoding error,
                // lands in the catch and falls back to SwapImage.
                using (FileStream fs = new FileStream(_path, FileMode.Open))
                {
                    _b_image = new BitmapImage();

                    _b_image.BeginInit();
                    _b_image.StreamSource = fs;
                    // OnLoad makes EndInit read the whole image into memory, which is what lets
                    // the stream be closed right after without breaking the bitmap.
                    _b_image.CacheOption = BitmapCacheOption.OnLoad;
                    _b_image.EndInit();

                    _b_image.StreamSource.Dispose();

                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception)
            {

                // The fallback retries the same string as a URI, which also covers web addresses
                // that FileStream cannot open; it returns null if that fails too.
                return SwapImage(_path);

            }

            return _b_image;
        }


        public static BitmapImage FileFromImage_Thumnail(string _path, int _width, int _height = 0)
        {
            //메모리 사용량이 너무 크면 불러오지 않음.
            if (System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 > 804306688)
            {
                return null;
            }


            try
            {
            BitmapImage _b_image = new BitmapImage();

            using (FileStream fs = new FileStream(_path, FileMode.Open))
            {

                _b_image.BeginInit();

                _b_image.StreamSource = fs;
                _b_image.CacheOption = BitmapCacheOption.OnLoad;
                // DecodePixelWidth decodes at a reduced size to save memory. With _height left at
                // 0, only the width is set and WPF keeps the aspect ratio, so a 4000×3000 image
                // with _width 400 decodes to 400×300.
                _b_image.DecodePixelWidth = _width;
                // A positive _height fixes both sides, which can stretch the image when the ratios
                // differ.
                if (_height > 0)
                    _b_image.DecodePixelHeight = _height;
                _b_image.EndInit();

                _b_image.StreamSource.Dispose();

                fs.Close();
                fs.Dispose();
            }

            return _b_image;
            }
            catch (Exception)
            {
                // As in FileFromImage, a failure falls back to a full-size SwapImage load of the
                // same string, ignoring the decode size.
                return SwapImage(_path);
            }
        }





        //getFileName
        public static string GetFileName(string p_str)
        {
            // Only '/' is searched, so paths written with backslashes come back whole; with no '/'
            // at all, LastIndexOf gives -1 and Substring(0) returns the whole string.
            int nPos = p_str.LastIndexOf('/');

            // For example, "img/a/b.png" gives "b.png", and a trailing '/' gives an empty string.
            string strFileName = p_str.Substring(nPos + 1);

            return strFileName;
        }

        //getFiles
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            // Patterns are separated by '|', so "*.jpg|*.png" runs two searches over the same
            // directory.
            string[] searchPatterns = searchPattern.Split('|');
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            // A file that matches more than one pattern is added once per match, so the result can
            // hold duplicates.
            foreach (string sp in searchPatterns)
                files.AddRange(System.IO.Directory.GetFiles(path, sp, searchOption));
            // The merged list is sorted with the default string comparer, so files found by
            // different patterns are ordered by name together.
            files.Sort();
            return files.ToArray();
        }

        //각도 구하기.
        public static double getAngle(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            // Atan2 takes (y, x) and returns radians from -π to π, covering all four quadrants.
            double radians = Math.Atan2(dy, dx);
            double degrees = radians * 180 / Math.PI;


            // Negative angles are shifted into 0 to under 360: from (0,0) to (0,-10), Atan2 gives
            // -90, which is returned as 270. In WPF screen coordinates y grows downward, so 90
            // points down.
            if (degrees < 0)
            {
                degrees = 360 + degrees;
            }
            return degrees;
        }

        //각도 구하기.
        public static double getAngleTop(double x1, double y1, double x2, double y2)
        {
            // The vector is reversed to run from point 2 to point 1, so the result is getAngle
            // plus 180, wrapped into 0 to 360; for (0,0) and (10,0) it gives 180 here and 0 in
            // getAngle.
            double dx = x1 - x2;
            double dy = y1 - y2;
            double radians = Math.Atan2(dy, dx);
            double degrees = radians * 180 / Math.PI;


            if (degrees < 0)
            {
                degrees = 360 + degrees;
            }
            return degrees;
        }

        
    }
}
