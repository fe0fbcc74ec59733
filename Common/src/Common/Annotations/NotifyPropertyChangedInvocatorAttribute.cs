/*
 * Marks the method that raises PropertyChanged for the property named by its argument.
 */
using System;

namespace Common.Annotations
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
	}
}
