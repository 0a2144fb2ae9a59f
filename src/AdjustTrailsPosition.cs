/*
 * Moves this object to the rightmost vertex of the parent's mesh, shifted by a fixed offset. It
 * then pins local z at -2, so only x and y follow the mesh.
 */
using UnityEngine;

public class AdjustTrailsPosition : MonoBehaviour
{
    public void AdjustPosition()
    {
        Vector3 offset = new Vector3(-0.5240021f, 0.06500244f, 0);
        Vector3[] vertices = GetComponentInParent<MeshFilter>().mesh.vertices;
        // Starts from the first vertex and keeps any vertex with a larger x; on a tie, the earlier
        // vertex wins.
        Vector3 mostRightPoint = vertices[0];

        foreach (Vector3 vertex in vertices)
        {
            if (vertex.x > mostRightPoint.x)
                mostRightPoint = vertex;
        }

        transform.localPosition = mostRightPoint - offset;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2f);
    }
}
