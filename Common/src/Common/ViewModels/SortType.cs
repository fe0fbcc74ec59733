/*
 * Sort kinds, one for each type of sort key.
 */
using System;

namespace Common.ViewModels
{
    public enum SortType { None, String, NaturalString, Integer, Double, Date, Deadline,
		/// <summary>
		/// Aliases share values: Nearby equals Double, and Status equals Date.
		/// </summary>
		Name = String, Alphabetical = String, Alphanumerically = NaturalString, Distance = Double, ClosestDistance = Double, Nearby = Double, Status = Date }
}
