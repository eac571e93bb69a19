// Stand-in for the HOTween tween plug-in (Holoville.HOTween): moves a Vector3 property or field from
// its value to the end value over the duration on the engine's frames, linearly; the ease and the
// update type are taken and not modelled.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }
	public enum EaseType { Linear, EaseOutCirc }

	public class TweenParms
	{
		internal string property;
		internal object endValue;

		public TweenParms Prop (string propertyName, object endValue) { property = propertyName; this.endValue = endValue; return this; }
		public TweenParms UpdateType (Holoville.HOTween.UpdateType updateType) { return this; }
		public TweenParms Ease (EaseType easeType) { return this; }
	}

	public static class HOTween
	{
		public static void To (object target, float duration, TweenParms parms) { To(target, duration, parms.property, parms.endValue); }

		public static void To (object target, float duration, string property, object endValue)
		{
			PropertyInfo p = target.GetType().GetProperty(property);
			FieldInfo f = target.GetType().GetField(property);
			Vector3 from = (Vector3) (p != null ? p.GetValue(target) : f.GetValue(target)), to = (Vector3) endValue;
			float elapsed = 0;
			Engine.tweens.Add(() =>
			{
				elapsed += Time.deltaTime;
				float k = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
				object value = from + (to - from) * k;
				if (p != null) p.SetValue(target, value); else f.SetValue(target, value);
				return k < 1;
			});
		}
	}
}
