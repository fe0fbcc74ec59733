/*
 * A selectable value whose Children list nests further values, so the values form a tree.
 */
using System.Collections.Generic;

namespace FM.Service
{
	public class LayerFieldValueMobile
	{
		public int MasterID { get; set; }
		public string Value { get; set; }
		public string Description { get; set; }
		public List<LayerFieldValueMobile> Children { get; set; }
	}
}
