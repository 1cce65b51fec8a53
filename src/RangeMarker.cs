using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a ring of barrier pieces around the local origin marking the tiles within range.
/// </summary>
public class RangeMarker : MonoBehaviour
{
    public int range = 1;

    public GameObject markerBarrier;

    // Start is called before the first frame update
    void Start()
    {
        // The template stays hidden so only the clones placed by UpdateRange show.
        markerBarrier.SetActive(false);
        UpdateRange();
    }

    public void UpdateRange()
    {
        // Clones from an earlier call are removed first, so a changed range replaces the ring.
        foreach (Transform child in transform)
            if (child.gameObject != markerBarrier)
                Destroy(child.gameObject);
        // Uses calculateRing, not midPointCircleDraw, to get the ring of cells at distance range.
        List<Vector2> points = calculateRing(range);

        foreach (Vector2 point in points)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    // XOR keeps only the four edge neighbours (left, right, up, down) and skips
                    // the diagonals and the cell itself.
                    if ((Mathf.Abs(x) == 1) ^ (Mathf.Abs(y) == 1) &&
                        Vector2.Distance(point + new Vector2(x, y), Vector2.zero) > range &&
                        !points.Contains(point + new Vector2(x, y)))
                    {
                        var go = Instantiate(markerBarrier);
                        go.SetActive(true);
                        go.transform.parent = transform;
                        // Half-unit offset sets the barrier on the shared edge between the ring
                        // cell and its outside neighbour.
                        go.transform.localPosition = new Vector3(point.x + (x / 2f), 0, point.y + (y / 2f));
                        // Direction points back at the cell centre, so each barrier faces inward;
                        // y is zeroed to keep it upright.
                        var dir = new Vector3(point.x, 0, point.y) - go.transform.localPosition;
                        dir.y = 0;
                        go.transform.rotation = Quaternion.LookRotation(dir);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Midpoint circle rasterisation; r 0 returns just the centre, r 1 returns the four axis
    /// points.
    /// </summary>
    public List<Vector2> midPointCircleDraw(int x_centre, int y_centre, int r)
    {
        List<Vector2> points = new List<Vector2>();
        // Initialising the value of P
        int x = r, y = 0;
 
        // Adding the initial point on the axes 
        // after translation
        points.Add(new Vector2(x + x_centre, y + y_centre));


        if (r > 0) {
            points.Add(new Vector2(-x + x_centre, y + y_centre));
            points.Add(new Vector2(y + x_centre, x + y_centre));
            points.Add(new Vector2(y + x_centre, -x + y_centre));
        }
 
        // For r > 1 each step adds up to eight mirrored points, one per octant.
        if (r > 1) {
            // Initialising the value of decision parameter
            int P = 1 - r;
            while (x >= y)
            {
                y++;
        
                // Mid-point is inside or on the perimeter
                if (P <= 0) {
                    P = P + 2 * y + 1;
                }
        
                // Mid-point is outside the perimeter
                else
                {
                    x--;
                    P = P + 2 * y - 2 * x + 1;
                }
        
                // All the perimeter points have already been added
                if (x < y)
                    break;
                
                points.Add(new Vector2(x + x_centre, y + y_centre));
                points.Add(new Vector2(-x + x_centre, y + y_centre));
                points.Add(new Vector2(x + x_centre, -y + y_centre));
                points.Add(new Vector2(-x + x_centre, -y + y_centre));
                
                // If the generated point is on the line x = y then 
                // the perimeter points have already been added
                if (x != y)
                {
                    points.Add(new Vector2(y + x_centre, x + y_centre));
                    points.Add(new Vector2(-y + x_centre, x + y_centre));
                    points.Add(new Vector2(y + x_centre, -x + y_centre));
                    points.Add(new Vector2(-y + x_centre, -x + y_centre));
                }
            }
        }
        return points;
    }

    /// <summary>
    /// Returns every cell whose distance from the origin is exactly r or lies strictly between r -
    /// 1 and r, e.g. r 2 includes (1,1) at 1.41 and (2,0) at 2.
    /// </summary>
    public List<Vector2> calculateRing(int r)
    {
        List<Vector2> points = new List<Vector2>();

        for (int x = -r; x <= r; x++)
        {
            for (int y = -r; y <= r; y++)
            {
                float d = Vector2.Distance(new Vector2(x, y), Vector2.zero);
                // Exact float equality works here only for integer distances such as (3,4) at 5.
                if ((d == r) || (d > r - 1 && d < r))
                {
                    points.Add(new Vector2(x, y));
                }
            }
        }
        return points;
    }

    /// <summary>
    /// Returns the most common colour among pixels with alpha at least 0.5; the texture must be
    /// readable.
    /// </summary>
    public static Color GetMostUsedColor(Sprite sprite)
    {
        var texture = sprite.texture;
        var dictionary = new Dictionary<Color, int>();

        foreach (var color in texture.GetPixels())
        {
            if (color.a < 0.5f)
            {
                continue;
            }
            if (dictionary.Keys.Contains(color))
                dictionary[color]++;
            else
                dictionary.Add(color, 1);
        }
        // First throws when every pixel is transparent, since the dictionary is then empty.
        return dictionary.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value).First().Key;
    }
}
