// Plain stand-in for UnityEngine, written from this project's calls.
// The inspector and component attributes, and the small enums (Space, WrapMode, DepthTextureMode).
using System;

namespace UnityEngine
{
	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// min and max are dropped here, while Unity's RangeAttribute keeps them as public fields.
		/// </summary>
		public RangeAttribute(float min, float max)
		{
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	public enum Space
	{
		World,
		Self
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}
}
