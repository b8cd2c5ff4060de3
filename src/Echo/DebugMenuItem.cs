using UnityEngine;

namespace Echo
{
    /// <summary>
    /// <c>DebugMenuItem</c> provides a class for encapsulating a debug menu page item and its associated display behavior.
    /// </summary>
    public class DebugMenuItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Echo.DebugMenuItem"/> class.
        /// </summary>
        public DebugMenuItem()
        {
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public int Column
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the rect.
        /// </summary>
        /// <value>The rect.</value>
        public Rect Rect
        {
            get;
            protected set;
        }

        /// <summary>
        /// Sets up the rect.
        /// </summary>
        /// <param name="xOffset">X offset.</param>
        /// <param name="yOffset">Y offset.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="column">Column.</param>
        public virtual void SetupRect(float xOffset, float yOffset, float width, float height, int column)
        {
            // Column is stored so that later calls to UpdateRect can move the item horizontally
            // when the width changes.
            Column = column;
            Rect = new Rect(xOffset, yOffset, width, height);
        }

        /// <summary>
        /// Updates the rect.
        /// </summary>
        /// <param name="width">Width.</param>
        public virtual void UpdateRect(float width)
        {
            // The columns use a 20 unit margin and a 20 unit gap. Example: with width 200, column
            // 0 starts at x=20 and column 1 at x=240. Only x and width change. The y value and
            // height from SetupRect are kept.
            Rect = new Rect(20f +
                (Column * (width + 20f)), Rect.y, width, Rect.height);
        }

        /// <summary>
        /// Draws the item's GUI. Does nothing by default.
        /// </summary>
        public virtual void OnGUI()
        {
        }
    }
}
