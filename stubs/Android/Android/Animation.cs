// Stand-in for Android.Animation: an animator jumps to its end value on the UI thread, then reports one update and its end.
using System;
using Android.Host;
using Android.Views;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;

        public abstract void Start();

        internal void RaiseAnimationEnd() { AnimationEnd?.Invoke(this, EventArgs.Empty); }
    }

    public class ValueAnimator : Animator
    {
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public override void Start()
        {
            Device.Post(() =>
            {
                Apply();
                Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
                RaiseAnimationEnd();
            });
        }

        internal virtual void Apply() { }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }

            public ValueAnimator Animation { get; }
        }
    }

    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object target;
        private string propertyName;
        private float end;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            return new ObjectAnimator { target = target, propertyName = propertyName, end = values[values.Length - 1] };
        }

        /// <summary>
        /// The duration is ignored in this stub, unlike Android, where it sets how long the
        /// animation runs. Here the animator jumps straight to its last value.
        /// </summary>
        public ObjectAnimator SetDuration(long duration) { return this; }

        /// <summary>Sets the end value of translationX or alpha on a view.</summary>
        internal override void Apply()
        {
            var view = target as View;
            if (view == null)
                return;
            if (propertyName == "translationX")
                view.TranslationX = end;
            else if (propertyName == "alpha")
                view.Alpha = end;
        }
    }
}
