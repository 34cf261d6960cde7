/*
 * Paints every LineGraph in LineGraphs onto the same client rectangle, passing each one the
 * largest DataHeight among them so all graphs share one vertical scale. Colours can be assigned in
 * one call from Legend.GenerateColors using the Alpha value, and Highlight marks a single graph
 * and then repaints. Changing Alpha repaints at once but does not recolour existing graphs until
 * GenerateColors is called again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A control that can draw one or more line graphs against a shared set of axes. 
    /// </summary>
public class LineGraphSet : Control
    {
        public LineGraphSet()
        {
            // Allows a BackColor with an alpha below 255, so the parent shows through behind the
            // graphs.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        #region Properties

        /// <summary>
        /// Gets the list of line graphs to display in this control.
        /// </summary>
        public IList<LineGraph> LineGraphs { get { return lineGraphs; } }

        [DefaultValue(127)]
        public int Alpha
        {
            get { return alpha; }
            set
            {
                // Values outside the byte range 0 to 255 are rejected before any repaint.
                if (value < 0 || value > 255)
                    throw new ArgumentOutOfRangeException("value");
                if (value != alpha)
                {
                    alpha = value; Invalidate();
                }// if
                else
                    alpha = value;
            }
        }
        #endregion // Properties

        #region Methods

        public void GenerateColors()
        {
            if(LineGraphs.Count>0)
            {
                // One colour is requested per graph and assigned by position, so graph i gets
                // colors[i]. With no graphs, nothing is requested.
                var colors = Legend.GenerateColors(Alpha, LineGraphs.Count);
                for (int i = 0; i < LineGraphs.Count; i++)
                    LineGraphs[i].ForeColor = colors[i];
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (LineGraphs.Count > 0)
            {
                // Get the maximum data height.
                int dataHeight = LineGraphs.Max(scoreGraph => scoreGraph.DataHeight);
                // Every graph receives the same height; with data heights 40 and 100, both are
                // given 100, so they are drawn against one common scale.
                foreach(LineGraph lineGraph in LineGraphs)
                    lineGraph.DoPaint(e, ClientRectangle, dataHeight);
            }
        }

        /// <summary>
        /// Highlights the specified line graph and un-highlights all other line graphs.
        /// </summary>
        public void Highlight(LineGraph lineGraph)
        {
            // All graphs are cleared first, so at most one stays highlighted.
            foreach (LineGraph scoreGraph in LineGraphs)
                scoreGraph.Highlighted = false;
            lineGraph.Highlighted = true;
            Invalidate();
        }

        #endregion // Methods

        #region Fields

        private List<LineGraph> lineGraphs = new List<LineGraph>();

        /// <summary>
        /// The transparency of line graph colors when Legend.AutoLineColors is true.
        /// </summary>
        private int alpha = 127;

        #endregion // Fields
    }
}
