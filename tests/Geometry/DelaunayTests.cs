/*
 * Checks the triangulator on a unit square with its centre, where the result is four triangles
 * given as indices into the point list, and checks that it refuses fewer than three points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Triangulator;
using Triangulator.Geometry;
using Xunit;

public class DelaunayTests
{
    [Fact]
    public void UnitSquareWithCentreGivesFourTriangles()
    {
        var points = new List<Point>
        {
            new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(0, 1), new Point(0.5, 0.5),
        };
        List<Triangle> triangles = Delauney.Triangulate(points);
        // Sorting by first and then second index removes any dependence on the order the triangles
        // come out in, but each triangle's own corner order still has to match.
        var found = triangles.Select(t => (t.p1, t.p2, t.p3)).OrderBy(t => t.p1).ThenBy(t => t.p2).ToList();
        // Index 4 is the centre, so each triangle joins one side of the square to it; for example,
        // (1, 0, 4) is the bottom side.
        var expected = new[] { (0, 3, 4), (1, 0, 4), (2, 1, 4), (3, 2, 4) };
        Assert.Equal(expected, found);
    }

    [Fact]
    public void FewerThanThreePointsAreRefused()
    {
        var points = new List<Point> { new Point(0, 0), new Point(1, 0) };
        Assert.Throws<ArgumentException>(() => Delauney.Triangulate(points));
    }
}
