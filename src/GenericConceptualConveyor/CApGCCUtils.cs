/*
 * Geometry helpers for one-dimensional curves and vectors: projecting a point onto a curve,
 * testing whether a curve is closed, and measuring the distance and the angle between vectors.
 * Every projection goes through GetSafePointProjection, which turns projection failures into null,
 * so callers test for null instead of catching. Point comparisons go through AreEqualVectors with
 * a tolerance picked per caller: 0.001 for closed curves and 0.7 for validating a projection.
 */
using System;
using Tecnomatix.Engineering;

namespace SolroTor.GenericConceptualConveyor
{
    static class CApGCCUtils
    {
        /// <summary>
        /// Tolerance for IsClosedCurve: start and end points closer than this count as the same
        /// point.
        /// </summary>
        private const double _EPSILON = 0.001;

        /// <summary>
        /// Returns the projected point as a plain vector, or null when no projection exists; any
        /// exception is swallowed here, not only the types GetSafePointProjection catches.
        /// </summary>
        public static TxVector GetPointOnCurve(ITx1Dimensional curve, TxVector point)
        {
            TxVector pointOnCurve = null;
            try
            {
                TxParameterizedPoint paramPoint = GetSafePointProjection(curve, point);

                if (paramPoint != null)
                {
                    pointOnCurve = paramPoint.Point;
                }
            }
            catch
            { }

            return pointOnCurve;
        }

        /// <summary>
        /// For example, start (0,0,0) and end (0.0005,0,0) count as closed, since 0.0005 is within
        /// _EPSILON.
        /// </summary>
        public static bool IsClosedCurve(ITx1Dimensional curve)
        {
            return AreEqualVectors(curve.StartPoint, curve.EndPoint, _EPSILON);
        }

        /// <summary>
        /// Euclidean distance; (0,0,0) and (3,4,0) give sqrt(9 + 16 + 0) = 5.
        /// </summary>
        public static double CalculateDistance(TxVector point1, TxVector point2)
        {
            double pow1 = Math.Pow((point2.X - point1.X), 2);
            double pow2 = Math.Pow((point2.Y - point1.Y), 2);
            double pow3 = Math.Pow((point2.Z - point1.Z), 2);
            double sqrt = Math.Sqrt(pow1 + pow2 + pow3);

            return sqrt;
        }

        /// <summary>
        /// Returns the angle between the two directions in radians, from 0 for parallel to pi for
        /// opposite, as the arc cosine of the dot product of the normalized vectors.
        /// </summary>
        public static double CalculateAngle(TxVector rotation1, TxVector rotation2)
        {
            TxVector val1 = new TxVector(rotation1);
            TxVector val2 = new TxVector(rotation2);

            val1.Normalize();
            val2.Normalize();

            double len = TxVector.DotProduct(val1, val2);
            // Rounding can push the dot product of unit vectors just outside [-1, 1], where
            // Math.Acos returns NaN; clamping keeps the angle defined.
            double normalizedLen = Normalize(len);
            double angle = Math.Acos(normalizedLen);

            return angle;
        }

        /// <summary>
        /// Projects the point as given, then nudged by 0.5 along +X, -X, +Y, -Y, +Z and -Z in that
        /// order, and returns the first projection lying within 0.7 of the unshifted point; null
        /// after seven failed attempts.
        /// </summary>
        public static TxParameterizedPoint GetParameterizedPointOnCurve(ITx1Dimensional curve, TxVector pointOnCurve)
        {
            // With the sphere test in AreEqualVectors, a difference of (0.5, 0.5, 0) is rejected:
            // 0.25 + 0.25 = 0.5 exceeds 0.7² = 0.49.
            const double VALIDATION_ACCEPTABLE_EPS = 0.7;
            const double ADD_VECTOR_OFFSET = 0.5;

            TxParameterizedPoint paraPointOnCurve = GetSafePointProjection(curve, pointOnCurve);

            //Check valid built certainty point
            if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
            {
                return paraPointOnCurve;
            }
            else
            {
                paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X + ADD_VECTOR_OFFSET, pointOnCurve.Y, pointOnCurve.Z));

                //Check valid built certainty point
                if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                {
                    return paraPointOnCurve;
                }
                else
                {
                    paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X - ADD_VECTOR_OFFSET, pointOnCurve.Y, pointOnCurve.Z));

                    //Check valid built certainty point
                    if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                    {
                        return paraPointOnCurve;
                    }
                    else
                    {
                        paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X, pointOnCurve.Y + ADD_VECTOR_OFFSET, pointOnCurve.Z));

                        //Check valid built certainty point
                        if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                        {
                            return paraPointOnCurve;
                        }
                        else
                        {
                            paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X, pointOnCurve.Y - ADD_VECTOR_OFFSET, pointOnCurve.Z));

                            //Check valid built certainty point
                            if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                            {
                                return paraPointOnCurve;
                            }
                            else
                            {
                                paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X, pointOnCurve.Y, pointOnCurve.Z + ADD_VECTOR_OFFSET));

                                //Check valid built certainty point
                                if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                                {
                                    return paraPointOnCurve;
                                }
                                else
                                {
                                    paraPointOnCurve = GetSafePointProjection(curve, new TxVector(pointOnCurve.X, pointOnCurve.Y, pointOnCurve.Z - ADD_VECTOR_OFFSET));

                                    //Check valid built certainty point
                                    if (paraPointOnCurve != null && AreEqualVectors(pointOnCurve, paraPointOnCurve.Point, VALIDATION_ACCEPTABLE_EPS))
                                    {
                                        return paraPointOnCurve;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        private static double Normalize(double val)
        {
            double retVal = val;
            if (retVal > 1)
            {
                retVal = 1;
            }
            if (retVal < -1)
            {
                retVal = -1;
            }

            return retVal;
        }

        /// <summary>
        /// The no-projection case and any other TxException yield null; exceptions of other types
        /// still reach the caller.
        /// </summary>
        private static TxParameterizedPoint GetSafePointProjection(ITx1Dimensional curve, TxVector point)
        {
            TxParameterizedPoint paraPoint = null;

            try
            {
                paraPoint = curve.GetPointProjection(point);
            }
            catch (TxPointHasNoProjectionOnCurveException)
            {
                //Do nothing
            }
            catch(TxException)
            {
               //Do nothing
            }

            return paraPoint;
        }

        /// <summary>
        /// Passing each axis is not enough: the squared distance must also be within eps², so with
        /// eps 0.001 a difference of (0.0008, 0.0008, 0) fails, since 1.28e-6 exceeds 1e-6.
        /// </summary>
        private static bool AreEqualVectors(TxVector vec1, TxVector vec2, double eps)
        {
            double xDiff = vec1.X - vec2.X;
            double yDiff = vec1.Y - vec2.Y;
            double zDiff = vec1.Z - vec2.Z;

            return (Math.Abs(xDiff) <= eps) && (Math.Abs(yDiff) <= eps) && (Math.Abs(zDiff) <= eps) && 
                (Math.Pow(xDiff, 2) + Math.Pow(yDiff, 2) + Math.Pow(zDiff, 2)) <= Math.Pow(eps, 2);
        }
    }
}
