/*
 * Holds a serialized list of color matrix adjustments as a Unity asset, and refills one adjustment
 * list from another with each entry's Clone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorviRo.Filters2D
{
	[System.Serializable]
	public class ColorMatrixPreset : ScriptableObject
	{	
		[SerializeField]		
		List<ColorMatrixFilterAdjustment>			adjustments				= new List<ColorMatrixFilterAdjustment>();
		
		public List<ColorMatrixFilterAdjustment> Adjustments
		{ 
			get 
			{ 
				return adjustments; 
			} 
		}
		public static void    CloneAdjustmentsList(List<ColorMatrixFilterAdjustment> from, List<ColorMatrixFilterAdjustment> to)
		{
			// Clearing first makes the target hold only the source's clones.
			to.Clear();
			foreach (ColorMatrixFilterAdjustment a in from)
			{
				to.Add(a.Clone()); 
			}
		}		
	}
}
