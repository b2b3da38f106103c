/*
 * A 2D point with double coordinates for the triangulator. The generic subclass also carries an
 * attribute of type T alongside the coordinates.
 */
using System;
using UnityEngine;

namespace Triangulator.Geometry
{
    //Base class for point
    public class Point
    {
        protected double _X;
        protected double _Y;
        public Point(double x, double y)
        {
            _X = x;
            _Y = y;
        }

        public double X
        {
            get => _X;
            set => _X = value;
        }

        public double Y
        {
            get => _Y;
            set => _Y = value;
        }
        public bool Equals2D(Point other)
        {
            // This is an exact comparison with no tolerance, so nearly equal coordinates are not
            // equal.
            return X == other.X && Y == other.Y;
        }

    }

    //Generic derived point type for triangulator
    public class Point<T>: Point
    {
        private T _attr;

        public Point(double x, double y, T attribute) : base(x,y)
        {
            _attr = attribute;
        }

        /// <summary>
        /// The attribute falls back to default(T), which is null for reference types and zero for
        /// numbers.
        /// </summary>
        public Point(double x, double y): this(x,y,default(T)) { }
        public T Attribute
        {
            get => _attr;
            set => _attr = value;
        }
    }
}
