/*
 * Marks a field whose value is saved and restored with its object (see PersistentAttributes and
 * PersistentBlock).
 */
using System;

namespace Pikuniku.Persistence
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PersistentAttribute : Attribute
	{
	}
}
