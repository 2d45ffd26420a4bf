using System;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// The necessary interface to use which data is accessed in FancyScrollView
	/// </summary>
	public interface IFancyScrollRectContext
    {
		/// <summary>
		/// Scroll direction
		/// </summary>
		ScrollDirection ScrollDirection{get;set;}
	
		/// <summary>
		/// Get the size of the scroll
		/// </summary>
		Func<(float ViewPortSize,float LeftOverLength)> CalculateScrollSize{get;set;}
    }

	/// <summary>
	/// The necessary interface to use which data is accessed in FancyGrid
	/// </summary>
	public interface IFancyGridViewContext : IFancyScrollRectContext,IFancyCellGroupContext
	{	
		/// <summary>
		/// Get spacing between cells
		/// </summary>
		Func<float> GetStartAxisSpacing{get;set;}
	
		/// <summary>
		/// Get cell size
		/// </summary>
		Func<float> GetCellSize{get;set;}
	}

	/// <summary>
	/// Context shared with cell groups: the template object each cell is built from, and a callback
	/// returning how many groups the grid holds. IFancyGridViewContext combines this with the
	/// scroll rect context.
	/// </summary>
	public interface IFancyCellGroupContext
    {
        /// <summary>
        /// Get Cell prefab
        /// </summary>
        GameObject CellTemplate { get; set; }

        /// <summary>
        /// Gets the total group count no the grid view
        /// </summary>
        Func<int> GetGroupCount { get; set; }
    }

}
