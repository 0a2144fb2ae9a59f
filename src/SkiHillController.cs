/*
 * Maps distances and positions onto the ski hill's geometry. CalculatePositionOnSlopeDistance
 * finds a point on the Slope's PolygonCollider2D outline lying a given distance from the
 * SkiHillEnd object; GameController uses it to place its marker sprites. getJumpRatioFromPosition
 * scores a takeoff x-position against a perfect point near the right edge of the mesh bounds and
 * returns a value from 0 to 1. Awake must find one SkiHillEnd and one Slope in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkiHillController : MonoBehaviour {


    private SkiHillEnd skiHillEnd;
    private Slope slope;
    private MeshRenderer meshRenderer;

    /// <summary>
    /// Distance of the perfect takeoff point from the mesh's right edge, as a percent of the mesh
    /// width.
    /// </summary>
    [Range(0, 100f)]
    [SerializeField]
    private float percentOnPerfectJump = 4f;
    /// <summary>
    /// World units left of the perfect point at which the left-side ratio reaches its floor.
    /// </summary>
    [SerializeField]
    [Range(0.5f, 50f)]
    private float leftDistanceOfJump = 1f;
    /// <summary>
    /// Floor for the ratio left of the perfect point, and the value returned when there is no mesh
    /// renderer.
    /// </summary>
    private float minimalForce = 0.5f;
    

    void Awake()
    {
        skiHillEnd = FindObjectOfType<SkiHillEnd>();
        slope = FindObjectOfType<Slope>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Distances are measured in the slope's local space from SkiHillEnd. Example for distance 200
    /// with vertex distances 190, 205 and 230: the offsets are -10, 5 and 30, so the search walks
    /// from the 190 vertex toward the 205 vertex. Any exception, such as having no vertex on one
    /// side of the target so that Min or Max run on an empty set, returns (999, 999, 999).
    /// </summary>
    public Vector3 CalculatePositionOnSlopeDistance(float distance)
    {
        try
        {
            Vector3 skiHillEndPosition = skiHillEnd.transform.position;
            Vector3 skiHillEndPositionInSlopeLocalSpace = slope.transform.InverseTransformPoint(skiHillEndPosition);

            Vector2[] sklopPolygonPoints = getSlopPolygonPoints();

            List<float> points_distances = CalculatePointsDistances(sklopPolygonPoints, skiHillEndPositionInSlopeLocalSpace, distance);

            //A value bigger then 0 means that the position is instance in the outside of the circle, 
            //wich delimite the distance is equal to a point, just need to find the smalles distance
            float biggerValue = points_distances.Where(x => x > 0).Min();
            //Conversly if its in the range of the circle he will be smaller then the point distance,
            float smallerValue = points_distances.Where(x => x < 0).Max();
            

            int biggerIndex = points_distances.FindIndex(x => x == biggerValue);
            int smallerIndex = points_distances.FindIndex(x => x == smallerValue);

            Vector2 smallerPosition = sklopPolygonPoints[smallerIndex];
            Vector2 biggerPosition = sklopPolygonPoints[biggerIndex];

            Vector2 near_to_slop_position = GetNearestPosition(smallerPosition, biggerPosition, skiHillEndPositionInSlopeLocalSpace, distance);

            near_to_slop_position = slope.transform.TransformPoint(near_to_slop_position);
            Vector3 returnValue = near_to_slop_position;
             // Places the result 0.01 below the slope's z.
             returnValue.z = slope.transform.position.z - 0.01f;
            return returnValue;
        }
        catch
        {
            return new Vector3(999, 999, 999);
        }
    }

    /// <summary>
    /// Removes the first vertex with the lowest y, so it can never be chosen as an end of the
    /// search.
    /// </summary>
    protected Vector2[] getSlopPolygonPoints()
    {
        PolygonCollider2D slop_polygon_points = slope.GetComponent<PolygonCollider2D>();
        List<Vector2> sklopPolygonPointsList = slop_polygon_points.points.ToList();
        float minimalValue = sklopPolygonPointsList.Min(x => x.y);
        Vector2 to_remove_item = sklopPolygonPointsList.Find(x => x.y == minimalValue);
        sklopPolygonPointsList.Remove(to_remove_item);
        return sklopPolygonPointsList.ToArray();
    }

    /// <summary>
    /// Moves 10% of the remaining gap toward biggerPosition per step, at most 20 steps, about 88%
    /// of the way in all (1 - 0.9^20). It stops as soon as the error against the target distance
    /// stops shrinking and then returns the position just measured.
    /// </summary>
    protected Vector2 GetNearestPosition(Vector2 smallerPosition, Vector2 biggerPosition, Vector2 basePosition, float kPoint)
    {
        float distance_diference = float.MaxValue;
        Vector2 nearestPosition = smallerPosition;
        for (int i = 0; i < 20; i++)
        {
            float point_distance = Vector2.Distance(nearestPosition, basePosition);
            float abs_diference = Mathf.Abs(point_distance - kPoint);
            if (abs_diference < distance_diference)
            {
                distance_diference = abs_diference;
                nearestPosition = Vector2.Lerp(nearestPosition, biggerPosition, .1f);
            }
            else
            {
                break;
            }
        }
        return nearestPosition;
    }

    protected List<float> CalculatePointsDistances(Vector2[] points, Vector2 basePosition, float kDistance)
    {
        List<float> points_distances = new List<float>();

        for (int i = 0; i < points.Length; i++)
        {
            float v = Vector2.Distance(points[i], basePosition) - kDistance;
            points_distances.Add(v);
        }
        return points_distances;
    }

    /// <summary>
    /// A position exactly at the perfect x takes the left branch and scores 1. Left of it the score
    /// falls to 0.5 at leftDistanceOfJump and stays 0.5 beyond. Right of it the score drops from
    /// 0.5 to a floor of 0.25 at the mesh edge and is 0 past it. Example: with width 100 and 4%,
    /// the right range is 4, so 1 unit right gives (1 - 0.25) * 0.5 = 0.375.
    /// </summary>
    public float getJumpRatioFromPosition(Vector2 position)
    {
        if (meshRenderer == null)
        {
            return minimalForce;
        }
        Vector2 perfectPosition = getSlopPerfectPoint();

        float jumpRatio = 0f;

        if (position.x > perfectPosition.x)
        {
            jumpRatio = getRatioOnRight(position, perfectPosition);
        }
        else
        {
            jumpRatio = getRatioOnLeft(position, perfectPosition);
        }

        return Mathf.Clamp(jumpRatio, 0f, 1f);
    }

    protected float getRatioOnLeft(Vector2 position, Vector2 perfectJump)
    {
        Vector2 endOfSlopPosition = getLeftMaxPosition();
        float distance_from_perfect_jump = Mathf.Abs(position.x - perfectJump.x);
        float max_distance = Mathf.Abs(endOfSlopPosition.x - perfectJump.x);
        if (distance_from_perfect_jump > max_distance)
        {
            return minimalForce;
        }

        return Mathf.Clamp(.5f * (1f - distance_from_perfect_jump / max_distance) + .5f, minimalForce, 1f);
    }

    protected float getRatioOnRight(Vector2 position, Vector2 perfectJump)
    {
        Vector2 endOfSlopPosition = getEndOfSlopPosition();
        float distance_from_perfect_jump = Mathf.Abs(position.x - perfectJump.x);
        float max_distance = Mathf.Abs(endOfSlopPosition.x - perfectJump.x);

        if (distance_from_perfect_jump > max_distance)
        {
            return 0f;
        }

        return Mathf.Max(1f - distance_from_perfect_jump / max_distance, minimalForce) * .5f;
    }

    public Vector2 getLeftMaxPosition()
    {
        Vector2 perfectPosition = getSlopPerfectPoint();
        return getLeftMaxPosition(perfectPosition);
    }

    public Vector2 getLeftMaxPosition(Vector2 perfectPosition)
    {
        perfectPosition.x -= leftDistanceOfJump;
        return perfectPosition;
    }

    /// <summary>
    /// Right edge of the mesh bounds at the bounds' centre height.
    /// </summary>
    public Vector2 getEndOfSlopPosition()
    {
        Vector2 endOfSlope = meshRenderer.bounds.center;
        endOfSlope.x += meshRenderer.bounds.size.x * .5f;
        return endOfSlope;
    }

    /// <summary>
    /// Example: bounds centred at x 50 with width 100 give a right edge of 100, and 4% moves it to
    /// x 96.
    /// </summary>
    public Vector2 getSlopPerfectPoint()
    {
        Vector2 perfectJumpPosition = meshRenderer.bounds.center;
        perfectJumpPosition.x += meshRenderer.bounds.size.x * .5f;
        perfectJumpPosition.x -= meshRenderer.bounds.size.x * percentOnPerfectJump/100f;
        return perfectJumpPosition;
    }
    
    /// <summary>
    /// Editor aid: blue for the bounds, cyan for the right edge, red for the perfect point drawn a
    /// quarter-height lower, black for the left limit and for the right edge.
    /// </summary>
    void OnDrawGizmos()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            return;
        }
        Gizmos.color = Color.blue;

        Gizmos.DrawWireCube(meshRenderer.bounds.center, meshRenderer.bounds.size);
		
		Vector2 endOfSlopPosition = meshRenderer.bounds.center;
        endOfSlopPosition.x += meshRenderer.bounds.size.x * .5f;
		Vector2 endOfSlopPositionMin = endOfSlopPosition + new Vector2(0,-50);
		Vector2 endOfSlopPositionMax = endOfSlopPosition + new Vector2(0,50);
        Gizmos.color = Color.cyan;
		Gizmos.DrawLine(endOfSlopPositionMin, endOfSlopPositionMax);
		Gizmos.DrawSphere(meshRenderer.bounds.center, 1);

        Gizmos.color = Color.red;
        Vector2 perfectJumpPosition = endOfSlopPosition;
        perfectJumpPosition.x -= meshRenderer.bounds.size.x * (percentOnPerfectJump/100f);
        perfectJumpPosition.y -= meshRenderer.bounds.size.y * .25f;
        Gizmos.DrawLine(perfectJumpPosition + new Vector2(0, -25), perfectJumpPosition + new Vector2(0, 25));

        Gizmos.color = Color.black;
        perfectJumpPosition.x -= leftDistanceOfJump;
        Vector2 perfectJumpPositionMax = endOfSlopPosition - new Vector2(0, meshRenderer.bounds.size.y * .25f);
        Gizmos.DrawLine(perfectJumpPosition + new Vector2(0, -25), perfectJumpPosition + new Vector2(0, 25));
        Gizmos.DrawLine(perfectJumpPositionMax + new Vector2(0, -25), perfectJumpPositionMax + new Vector2(0, 25));
    }
}
