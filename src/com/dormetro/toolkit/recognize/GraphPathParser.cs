/*
 * Turns a freehand stroke, given as a list of small path segments, into a cleaned-up shape: a
 * polyline through detected corners, one straight line, or an ellipse fitted to the stroke's
 * bounds. parseRecognize walks the segment centers, measures the turn angle at each middle point
 * with MathAPI.angle_from_3_Point, collects sharp turns as corners and grows a bounding rectangle
 * as it goes. Strokes of four or fewer segments come back unchanged, and a stroke that matches
 * none of the shapes yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace com.dormetro.toolkit.recognize
{
    class GraphPathParser
    {
        
        /// <summary>
        /// Returns a new list of recognized paths when five or more segments are given; the input
        /// paths are only read, through GetBounds and GetLastPoint.
        /// </summary>
        public static List<GraphicsPath> parseRecognize(List<GraphicsPath> source)
        {
            if (source.Count > 4)
            {
                List<GraphicsPath> result = new List<GraphicsPath>();
                List<PointF> corners = new List<PointF>();

                // PointF.Empty, the point (0,0), marks beforePrevious, previous and lastPoint as
                // not yet set.
                PointF beforePrevious = PointF.Empty, previous = beforePrevious, center = beforePrevious;
                PointF lastPoint = beforePrevious;
                bool isLine = true;
                RectangleF maxRect = new RectangleF();
                // Starts at index 1, so the first segment adds neither a center nor bounds; it is
                // used only for the start point below.
                for (int i = 1; i < source.Count; i++)
                {
                    var GPBounds = source[i].GetBounds();

                    center = new PointF(GPBounds.X + GPBounds.Width / 2, GPBounds.Y + GPBounds.Height / 2);

                    if (lastPoint == PointF.Empty)
                    {
                        lastPoint = center;
                        maxRect = GPBounds;
                    }
                    else
                    {
                        maxRect = RectangleF.Union(maxRect, GPBounds);
                    }

                    // Angles are measured from the pass with i = 3 onward, once two earlier
                    // centers are known.
                    if (beforePrevious != PointF.Empty)
                    {
                        // Once a corner exists, the first arm of the angle runs from the latest
                        // corner instead of from the center two steps back.
                        if (corners.Count > 0)
                        {
                            beforePrevious = corners.Last();
                        }
                        double angleAtPrevious = MathAPI.angle_from_3_Point(beforePrevious, previous, center);
                        // A straight run gives about 180 degrees; below 170 the stroke no longer
                        // counts as a line, and below 150 the middle point is kept as a corner, as
                        // with a right-angle turn at 90 degrees.
                        if (angleAtPrevious < 170) 
                        {
                            isLine = false;
                            if (angleAtPrevious < 150) 
                            {
                                corners.Add(previous);
                            }
                        }
                    }

                    beforePrevious = previous;
                    previous = center;
                }
                if (corners.Count > 0)
                {
                    PointF startPoint = source[0].GetLastPoint();
                    PointF endPoint = source[source.Count - 1].GetLastPoint();
                    
                    // Ends closer than 100 units are snapped together, so the polyline closes on
                    // its start point.
                    if (MathAPI.point_distance(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y) < 100)
                    {
                        endPoint = startPoint;
                    }
                    corners.Insert(0, startPoint);
                    corners.Add(endPoint);
                    // N corners plus the two ends give N + 1 separate line paths.
                    for (int j = 0; j < corners.Count - 1; j++)
                    {
                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLine(corners[j], corners[j + 1]);
                        result.Add(gp);
                    }

                }
                else if (isLine) 
                {
                    // Every measured angle stayed at 170 degrees or more, so the stroke collapses
                    // to one segment from its first to its last point.
                    PointF startPoint = source[0].GetLastPoint();
                    PointF endPoint = source[source.Count - 1].GetLastPoint();
                    
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddLine(startPoint, endPoint);
                    result.Add(gp);
                }
                else if ((maxRect.Width / maxRect.Height >= 0.8) && (maxRect.Width / maxRect.Height <= 1.2))
                {
                    // Reached when the stroke bends without sharp corners and its bounds are
                    // near-square, width/height between 0.8 and 1.2 (100 by 110 gives 0.91); a
                    // zero height yields infinity or NaN, which fails the test.
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddEllipse(maxRect);
                    result.Add(gp);
                }
                return result;
            }
            else
            {
                // Too few segments to judge a shape, so the caller's own list is returned.
                return source;
            }
        }
    }
}
