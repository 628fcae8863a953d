/*
 * Slides a view sideways by animating its translationX from moveFrom to moveTo, with speed as the
 * duration in milliseconds. The ObjectAnimator is built and started on the activity's UI thread.
 * update runs on each animation frame and complete runs once at the end, each only when it is
 * supplied.
 */
using System;
using Android.App;
using Android.Animation;
using Android.Net;
using Android.Views;

namespace SybeDex
{
    public static class Animator
    {
        public static void AnimateLayout(Activity activity, View layout, float moveFrom, float moveTo, int speed, Action update = null, Action complete = null)
        {
        	activity.RunOnUiThread(() =>
			{
		        ObjectAnimator animator = ObjectAnimator.OfFloat(layout, "translationX", moveFrom, moveTo);
		        animator.SetDuration(speed);
		        animator.Update += (sender, e) => {
					if (update != null)
                    {
                        update();
                    }
				};
				animator.AnimationEnd += (sender, e) => {
					if (complete != null)
                    {
                        complete();
                    }
				};
		        animator.Start();
			});
        }
    }
}
