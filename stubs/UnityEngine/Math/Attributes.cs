// Engine stand-in (replaces UnityEngine): the inspector and component attributes the scripts carry.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute
	{
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// Takes one type only, unlike Unity, which also takes two or three.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
