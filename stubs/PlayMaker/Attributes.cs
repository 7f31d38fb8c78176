// Stand-in for the PlayMaker plug-in (action attributes): written from the project's callers.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Only Variable is defined here, while PlayMaker's UIHint enum has many more hints.
	/// </summary>
	public enum UIHint
	{
		Variable,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category)
		{
			Category = category;
		}

		public string Category { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint hint)
		{
			Hint = hint;
		}

		public UIHint Hint { get; private set; }
	}
}
