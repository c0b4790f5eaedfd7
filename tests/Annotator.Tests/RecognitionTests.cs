using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using com.dormetro.toolkit.recognize;
using Xunit;

public class RecognitionTests
{
    // A stroke as the whiteboard keeps it: one short path per segment between sampled points.
    static List<GraphicsPath> Stroke(IList<PointF> pts)
    {
        var paths = new List<GraphicsPath>();
        for (int i = 0; i + 1 < pts.Count; i++)
        {
            var gp = new GraphicsPath();
            gp.AddLine(pts[i], pts[i + 1]);
            paths.Add(gp);
        }
        return paths;
    }

    static bool IsLine(GraphicsPath gp) => gp.PointCount == 2;

    [Fact]
    public void StraightStrokeBecomesOneLineFromStartToEnd()
    {
        var pts = new List<PointF>();
        for (int i = 0; i <= 10; i++) pts.Add(new PointF(10 + 30 * i, 20 + 10 * i));

        var result = GraphPathParser.parseRecognize(Stroke(pts));

        Assert.Single(result);
        Assert.True(IsLine(result[0]));
        Assert.Equal(new PointF(40, 30), result[0].PathPoints[0]);
        Assert.Equal(new PointF(310, 120), result[0].PathPoints[1]);
    }

    [Fact]
    public void ClosedRoundStrokeBecomesAnEllipseOverItsBounds()
    {
        var pts = new List<PointF>();
        for (int i = 0; i <= 24; i++)
        {
            double a = 2 * Math.PI * i / 24;
            pts.Add(new PointF((float)(200 + 100 * Math.Cos(a)), (float)(200 + 100 * Math.Sin(a))));
        }

        var result = GraphPathParser.parseRecognize(Stroke(pts));

        Assert.Single(result);
        Assert.False(IsLine(result[0]));
        RectangleF b = result[0].GetBounds();
        Assert.InRange(b.Width / b.Height, 0.8, 1.2);
        Assert.InRange(b.Width, 180, 201);
    }

    [Fact]
    public void ClosedSquareStrokeBecomesLinesThroughItsCornersBackToTheStart()
    {
        var corners = new[] { new PointF(100, 100), new PointF(300, 100), new PointF(300, 300), new PointF(100, 300), new PointF(100, 100) };
        var pts = new List<PointF>();
        for (int side = 0; side < 4; side++)
            for (int k = 0; k < 5; k++)
            {
                PointF a = corners[side], b = corners[side + 1];
                pts.Add(new PointF(a.X + (b.X - a.X) * k / 5, a.Y + (b.Y - a.Y) * k / 5));
            }
        pts.Add(new PointF(100, 110));

        var result = GraphPathParser.parseRecognize(Stroke(pts));

        Assert.True(result.Count >= 4);
        Assert.All(result, gp => Assert.True(IsLine(gp)));
        Assert.Equal(result[0].PathPoints[0], result[result.Count - 1].PathPoints[1]);
        // every corner of the square has a line end near it
        foreach (var c in new[] { corners[1], corners[2], corners[3] })
            Assert.Contains(result, gp => Math.Abs(gp.PathPoints[1].X - c.X) + Math.Abs(gp.PathPoints[1].Y - c.Y) < 40);
    }

    [Fact]
    public void ShortStrokeIsKeptAsDrawn()
    {
        var source = Stroke(new[] { new PointF(0, 0), new PointF(5, 5), new PointF(9, 3) });
        Assert.Same(source, GraphPathParser.parseRecognize(source));
    }
}
