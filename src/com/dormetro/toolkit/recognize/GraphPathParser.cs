using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace com.dormetro.toolkit.recognize
{
    class GraphPathParser
    {
        
        public static List<GraphicsPath> parseRecognize(List<GraphicsPath> source)
        {
            if (source.Count > 4)
            {
                List<GraphicsPath> result = new List<GraphicsPath>();
                List<PointF> corners = new List<PointF>();

                PointF l1 = PointF.Empty, l2 = l1, pt2 = l1, pt3 = l1;
                PointF lastPoint = l1;
                bool isLine = true;
                RectangleF maxRect = new RectangleF();
                for (int i = 1; i < source.Count; i++)
                {
                    var GPBounds = source[i].GetBounds();

                    pt3 = new PointF(GPBounds.X + GPBounds.Width / 2, GPBounds.Y + GPBounds.Height / 2);

                    if (lastPoint == PointF.Empty)
                    {
                        lastPoint = pt3;
                        maxRect = GPBounds;
                    }
                    else
                    {
                        maxRect = RectangleF.Union(maxRect, GPBounds);
                    }

                    PointF centerPoint = pt3;

                    if (l2 != PointF.Empty)
                    {
                        if (corners.Count > 0)
                        {
                            l2 = corners.Last();
                        }
                        double angle_P2_P3_P4 = MathAPI.angle_from_3_Point(l2, pt2, centerPoint);
                        if (angle_P2_P3_P4 < 170) 
                        {
                            isLine = false;
                            if (angle_P2_P3_P4 < 150) 
                            {
                                corners.Add(pt2);
                            }
                        }
                    }

                    l2 = pt2;
                    pt2 = centerPoint;
                }
                if (corners.Count > 0)
                {
                    PointF startPoint = source[0].GetLastPoint();
                    PointF endPoint = source[source.Count - 1].GetLastPoint();
                    
                    if (MathAPI.point_distance(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y) < 100)
                    {
                        endPoint = startPoint;
                    }
                    corners.Insert(0, startPoint);
                    corners.Add(endPoint);
                    for (int j = 0; j < corners.Count - 1; j++)
                    {
                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLine(corners[j], corners[j + 1]);
                        result.Add(gp);
                    }

                }
                else if (isLine) 
                {
                    PointF startPoint = source[0].GetLastPoint();
                    PointF endPoint = source[source.Count - 1].GetLastPoint();
                    
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddLine(startPoint, endPoint);
                    result.Add(gp);
                }
                else if ((maxRect.Width / maxRect.Height >= 0.8) && (maxRect.Width / maxRect.Height <= 1.2))
                {
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddEllipse(maxRect);
                    result.Add(gp);
                }
                return result;
            }
            else
            {
                return source;
            }
        }
    }
}
