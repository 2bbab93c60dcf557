using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Class to calculate Bezier spline for information provided.
/// </summary>
[Serializable]
public class BezierSpline
{
    #region Constructors and Destructor

    /// <summary>
    /// The array is stored as given, not copied, so later changes by the caller alter the curve.
    /// </summary>
    public BezierSpline(Vector3[] waypointsArray)
    {
        this.controlPoints = waypointsArray;
    }
    #endregion Constructors

    #region Properties (1) 

    public Vector3[] ControlPoints
    {
        get
        {
            return this.controlPoints;
        }
    }
    #endregion Properties 

    #region Methods (8) 

    /// <summary>
    /// Evaluates the segment between control points index and index + 1; localPercent runs 0 to 1
    /// along it.
    /// </summary>
    public Vector3 GetPointAtTime(float localPercent, int index)
    {
        return this.CreateBezierForPoint(localPercent, index);
    }

    /// <summary>
    /// Creates the bezier for point.
    /// </summary>
    /// <param name="time">The time.</param>
    /// <param name="index">The index.</param>
    /// <returns>Bezier interpolation point.</returns>
    private Vector3 CreateBezierForPoint(float time, int index)
    {
        // For Spline by Catmull-Rom.
        Vector3 pSecond = this.GetValue(index - 1);
        Vector3 pInit = this.GetValue(index);
        Vector3 pEnd = this.GetValue(index + 1);
        Vector3 pEndEnd = this.GetValue(index + 2);
        // A Catmull-Rom tangent is half the neighbour difference, and the Bezier handle is a third
        // of it; 0.166 approximates 1/6.
        Vector3 tangent1 = (pEnd - pSecond) * 0.166f;
        Vector3 tangent4 = (pEndEnd - pInit) * 0.166f;
        // Converts the Catmull-Rom segment to a cubic Bezier, so the curve passes through pInit at
        // t = 0 and pEnd at t = 1.
        Vector3[] bezierPoints = new Vector3[] { pInit, pInit + tangent1, pEnd - tangent4, pEnd };

        return this.DoBezierForNPoints(time, bezierPoints);
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Vector3 element.</returns>
    private Vector3 GetValue(int index)
    {
        if (this.ControlPoints.Length == 0)
        {
            return Vector3.zero;
        }

        if (index < 0)
        {
            // Indices before the start clamp to the first point, so end segments have zero-length
            // outer tangents.
            return this.controlPoints[0];
        }

        // The last valid index falls through to the final return, which yields the same point, so
        // every index at or beyond the end clamps to the last point.
        if (index < this.controlPoints.Length - 1)
        {
            return this.controlPoints[index];
        }

        return this.controlPoints[this.controlPoints.Length - 1];
    }

    /// <summary>
    /// Checks the index of the within array.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="arraySize">Size of the array.</param>
    /// <returns>Control points bound corrected index</returns>
    private int CheckWithinArray(int index, int arraySize)
    {
        if (index < arraySize)
        {
            return index;
        }

        return arraySize - 1;
    }

    /// <summary>
    /// Does the bezier for N points.
    /// </summary>
    /// <param name="t">The ratio.</param>
    /// <param name="currentArray">The current array.</param>
    /// <returns>Bezier interpolation point.</returns>
    private Vector3 DoBezierForNPoints(float t, Vector3[] currentArray)
    {
        Vector3 result = Vector3.zero;
        float q = 1f - t;
        int n = currentArray.Length - 1;
        for (int i = 0; i <= n; i++)
        {
            // Bernstein form: with 4 points, n = 3 and weights 1, 3, 3, 1.
            result += this.BinomialCoefficient(n, i) * Mathf.Pow(q, n - i) * Mathf.Pow(t, i) * currentArray[i];
        }

        return result;
    }

    /// <summary>
    /// Binomials the coefficient.
    /// </summary>
    /// <param name="n">The n.</param>
    /// <param name="k">The k.</param>
    private float BinomialCoefficient(int n, int k)
    {
        if ((k < 0) || k > n)
        {
            return 0;
        }

        // Symmetry C(n, k) = C(n, n - k) keeps the product short; for n = 3, k = 2 it computes 3 /
        // 1 = 3.
        k = k > n / 2 ? n - k : k;
        return (float)this.FallingPower(n, k) / Factorial(k);
    }

    /// <summary>
    /// Factorials the specified n.
    /// </summary>
    /// <param name="n">The n.</param>
    private int Factorial(int n)
    {
        if (0 == n)
        {
            return 1;
        }

        int result = n;
        // Example: n = 4 gives 4 * 3 * 2 = 24; the factor 1 is skipped.
        while ((n-- > 2))
        {
            result *= n;
        }

        return result;
    }

    /// <summary>
    /// Fallings the power.
    /// </summary>
    /// <param name="n">The n.</param>
    /// <param name="p">The p.</param>
    private int FallingPower(int n, int p)
    {
        int result = 1;
        for (int i = 0; i < p; i++)
        {
            // Example: n = 3, p = 2 gives 3 * 2 = 6.
            result *= (n--);
        }

        return result;
    }

    #endregion Methods 

    #region Fields (1) 

    private Vector3[] controlPoints;
    #endregion Fields 
}
