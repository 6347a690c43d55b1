using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    /// <inheritdoc />
    /// <summary>
    /// Used to create an skew graphics.
    /// </summary>
    [ExecuteInEditMode]
    public class SkewImage : Image
    {
        /// <summary>
        /// The modes that the component can be in.
        /// </summary>
        public enum SkewMode
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Sides that the kewing can be uniform too.
        /// </summary>
        public enum UniformSide
        {
            Center,
            SideOne,
            SideTwo
        }

        /// <summary>
        /// The mode to use.
        /// </summary>
        [SerializeField] private SkewMode skewingMode;

        /// <summary>
        /// The side to apply uniformly.
        /// </summary>
        [SerializeField] private UniformSide uniformSide;

        /// <summary>
        /// The angle of the skew.
        /// </summary>
        [Range(-MaxSkewAngle, MaxSkewAngle)]
        [SerializeField] private float skewAngle;

        /// <summary>
        /// The initial dimensions that the image can be.
        /// </summary>
        private Vector2 maxDimensions;

        /// <summary>
        /// The max angle that can be sketched.
        /// </summary>
        private const float MaxSkewAngle = 45f;

        /// <inheritdoc />
        /// <summary>
        /// Called on initialisation.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The size is captured once. Later resizes do not change the skew offset, which is
            // based on this width or height.
            maxDimensions = GetMaxDimensions();
        }

        /// <summary>
        /// Calculate the maximum dimensions that the image can take.
        /// </summary>
        /// <returns></returns>
        private Vector2 GetMaxDimensions()
        {
            if (type == Type.Filled)
            {
                // The fill amount is put back after the size is read, so the image keeps its fill.
                var cachedFillAmount = fillAmount;
                fillAmount = 1f;
                var dimensions = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
                fillAmount = cachedFillAmount;
                return dimensions;
            }

            return new Vector2(rectTransform.rect.width, rectTransform.rect.height);
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when a mesh needs updating.
        /// </summary>
        /// <param name="toFill"></param>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);

            // An empty mesh has no vertex 0 for the min/max searches to start from, so skewing is
            // skipped.
            if (toFill.currentIndexCount > 0)
            {
                switch (skewingMode)
                {
                    case SkewMode.Horizontal:
                        // Horizontal skew moves x by an amount set by each vertex's y, so the y
                        // range is measured. Vertical skew does the reverse.
                        Skew(toFill, FindMinMaxY, skewAngle, maxDimensions.x, SkewMode.Horizontal, uniformSide);
                        break;
                    case SkewMode.Vertical:
                        Skew(toFill, FindMinMaxX, skewAngle, maxDimensions.y, SkewMode.Vertical, uniformSide);
                        break;
                }
            }
        }

        /// <summary>
        /// Alters the height and width of the mesh based upon the
        /// specified parameters.
        /// </summary>
        /// <param name="toFill">The mesh that is to be changed.</param>
        /// <param name="minMaxFunc">Used to retreave the current maximum allowed dimensions</param>
        /// <param name="skewAngle">The angle to skew the rect.</param>
        /// <param name="maxAxisDimension">The maximum value along the axis that this can skew.</param>
        /// <param name="mode">Identifies if which axis we should skew.</param>
        /// <param name="side">The uniform side to use.</param>
        private static void Skew(VertexHelper toFill, Func<VertexHelper, Vector2> minMaxFunc, float skewAngle, float maxAxisDimension, SkewMode mode, UniformSide side)
        {
            var minMax = minMaxFunc(toFill);
            // The extent must be non-zero, because it divides the distance below. A mesh flat on
            // the measured axis gives no finite offset.
            var initialDistance = minMax.y - minMax.x;
            // The angle is used as a linear share of 45 degrees, not as a tangent. At 22.5 degrees
            // on a 200-wide image, maxOffset is 200 * 0.5 = 100.
            var angle = skewAngle / MaxSkewAngle;
            var maxOffset = maxAxisDimension * angle;

            var uiVertexData = UIVertex.simpleVert;
            for (var i = 0; i < toFill.currentVertCount; i++)
            {
                toFill.PopulateUIVertex(ref uiVertexData, i);

                float distance;
                switch (mode)
                {
                    case SkewMode.Horizontal: distance = CalculateDistance(minMax, uiVertexData.position.y, side); break;
                    case SkewMode.Vertical: distance = CalculateDistance(minMax, uiVertexData.position.x, side); break;
                    default: throw new NotImplementedException("No such state was found: " + mode);
                }

                // The factor is the vertex's distance as a share of the mesh extent. With SideOne
                // and a y range of -50..50, the top gets 0 / 100 = 0 and the bottom gets 100 / 100
                // = 1, so only the bottom moves by the full maxOffset.
                var factor = distance / initialDistance;
                var offset = maxOffset * factor;
                if (mode == SkewMode.Horizontal)
                {
                    uiVertexData.position.x += offset;
                }
                else if (mode == SkewMode.Vertical)
                {
                    uiVertexData.position.y += offset;
                }
                toFill.SetUIVertex(uiVertexData, i);
            }
        }

        /// <summary>
        /// Identify the distance to the minimum or maximum point,
        /// depending upon the uniform side that has been requested.
        /// </summary>
        /// <param name="minMax">The minimum and maximum allowed points.</param>
        /// <param name="currentVertexAxisPosition">The current vertex position.</param>
        /// <param name="side">The side currently set to uniform.</param>
        /// <returns></returns>
        private static float CalculateDistance(Vector2 minMax, float currentVertexAxisPosition, UniformSide side)
        {
            switch (side)
            {
                case UniformSide.Center:
                    // Measured from the middle of the range: with 0..100 or -50..50, the top edge
                    // gets 50 and the bottom edge gets -50, so the two edges move in opposite
                    // directions by half of maxOffset each.
                    var centre = (minMax.x + minMax.y) / 2f;
                    if (currentVertexAxisPosition > centre)
                    {
                        return (minMax.y + currentVertexAxisPosition) / 2f - centre;
                    }

                    return (minMax.x + currentVertexAxisPosition) / 2f - centre;
                // SideOne measures from the max edge, so the max edge stays put. SideTwo measures
                // from the min edge, so with a range of -50..50 the vertex at -50 gets 0 and
                // stays put.
                case UniformSide.SideOne: return minMax.y - currentVertexAxisPosition;

                case UniformSide.SideTwo: return currentVertexAxisPosition - minMax.x;

                default: throw new NotImplementedException("No such state was found: " + side);
            }
        }

        /// <summary>
        /// Identify the largest and smallest vertices along the y axis.
        /// </summary>
        /// <param name="toFill">The mesh.</param>
        /// <returns></returns>
        private Vector2 FindMinMaxY(VertexHelper toFill)
        {
            // Must start off by setting the value to the
            // first vertex.
            var minVertex = UIVertex.simpleVert;
            // Both extremes start from vertex 0 rather than from infinities, so the mesh must hold
            // at least one vertex.
            toFill.PopulateUIVertex(ref minVertex, 0);
            var maxVertex = UIVertex.simpleVert;
            toFill.PopulateUIVertex(ref maxVertex, 0);

            var uiVertexData = UIVertex.simpleVert;
            for (var i = 0; i < toFill.currentVertCount; i++)
            {
                toFill.PopulateUIVertex(ref uiVertexData, i);

                // Only use fields which pass the validity conditions
                if (minVertex.position.y > uiVertexData.position.y)
                {
                    minVertex = uiVertexData;
                }

                if (maxVertex.position.y < uiVertexData.position.y)
                {
                    maxVertex = uiVertexData;
                }
            }

            // Return the key details requested
            var min = minVertex.position.y;
            var max = maxVertex.position.y;
            return new Vector2(min, max);
        }

        /// <summary>
        /// Identify the largest and smallest vertices along the x axis.
        /// </summary>
        /// <param name="toFill">The mesh.</param>
        /// <returns></returns>
        private Vector2 FindMinMaxX(VertexHelper toFill)
        {
            // Must start off by setting the value to the
            // first vertex.
            var minVertex = UIVertex.simpleVert;
            // This is the same search as FindMinMaxY, on the x axis.
            toFill.PopulateUIVertex(ref minVertex, 0);
            var maxVertex = UIVertex.simpleVert;
            toFill.PopulateUIVertex(ref maxVertex, 0);

            var uiVertexData = UIVertex.simpleVert;
            for (var i = 0; i < toFill.currentVertCount; i++)
            {
                toFill.PopulateUIVertex(ref uiVertexData, i);

                // Only use fields which pass the validity conditions
                if (minVertex.position.x > uiVertexData.position.x)
                {
                    minVertex = uiVertexData;
                }

                if (maxVertex.position.x < uiVertexData.position.x)
                {
                    maxVertex = uiVertexData;
                }
            }

            // Return the key details requested
            var min = minVertex.position.x;
            var max = maxVertex.position.x;
            return new Vector2(min, max);
        }
    }
}
