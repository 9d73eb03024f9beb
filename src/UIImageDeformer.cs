/*
 * Mesh effect for a UI Image that moves each vertex by a blend of four per-corner offsets, so
 * every corner shifts by its own vector and points between them by a bilinear mix. ModifyMesh
 * reads the triangle stream; Deform turns each position into a 0-to-1 fraction of the mesh's width
 * and height using the RectTransform pivot and the size from GetBounds and GetSize, shifts it, and
 * the result replaces the mesh. Only positions change; colours, normals and UV sets are copied, so
 * the texture stretches with the corners.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageDeformer : BaseMeshEffect
{
    protected UIImageDeformer() { }

    [SerializeField]
    private Vector2 m_LeftBottomOffset;

    [SerializeField]
    private Vector2 m_LeftTopOffset;

    [SerializeField]
    private Vector2 m_RightTopOffset;

    [SerializeField]
    private Vector2 m_RightBottomOffset;

    private Image image;

    public Vector2 leftBottomOffset { get { return m_LeftBottomOffset; } set { m_LeftBottomOffset = value; } }

    public Vector2 leftTopOffset { get { return m_LeftTopOffset; } set { m_LeftTopOffset = value; } }

    public Vector2 rightTopOffset { get { return m_RightTopOffset; } set { m_RightTopOffset = value; } }

    public Vector2 rightBottomOffset { get { return m_RightBottomOffset; } set { m_RightBottomOffset = value; } }

    /// <summary>
    /// 画像をねじる
    /// </summary>
    /// <param name="vh"></param>
    public override void ModifyMesh(VertexHelper vh)
    {
        //UIVertex型のリストを作成
        System.Collections.Generic.List<UIVertex> verts = new System.Collections.Generic.List<UIVertex>();
        // The stream is a flat triangle list, so a shared corner appears in several triangles and
        // each copy is moved identically.
        vh.GetUIVertexStream(verts);

        //歪み値を配列で指定
        Vector2[] offset = {
                   m_LeftBottomOffset,
                   m_LeftTopOffset,
                   m_RightBottomOffset,
                   m_RightTopOffset, };

        // Deform's indices 0 to 3 expect left-bottom, left-top, right-bottom, right-top, which
        // differs from the field order.
        Deform(verts, offset);

        //修正した値でmeshを修正する
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }

    protected void Deform(System.Collections.Generic.List<UIVertex> verts, Vector2[] offset)
    {
        //PivotのVector2値を取得
        Vector2 pivot = GetComponent<RectTransform>().pivot;

        //UIVertexのリストの長さを取得
        int count = verts.Count;

        //ボーダー取得
        Vector3[] bounds = GetBounds(verts);

        // Width and height of the box around the vertices; its z is always 0.
        Vector3 size = GetSize(bounds);

        for (int i = 0; i < count; i++)
        {
            // Positions are relative to the pivot, so adding the pivot gives 0 at the left or
            // bottom edge and 1 at the right or top when the mesh fills the rect: with width 100
            // and pivot x 0.5, x = -50 maps to 0 and x = 50 to 1.
            Vector2 v2 = new Vector2(
               verts[i].position.x / size.x + pivot.x,
               verts[i].position.y / size.y + pivot.y);

            // The first two blend x offsets along x over the bottom corners (0, 2) and the top
            // corners (1, 3); the last two blend y offsets along y over the left corners (0, 1)
            // and the right corners (2, 3).
            float topMovementRate = (1 - v2.x) * offset[0].x + v2.x * offset[2].x;
            float bottomMovementRate = (1 - v2.x) * offset[1].x + v2.x * offset[3].x;
            float leftMovementRate = (1 - v2.y) * offset[0].y + v2.y * offset[1].y;
            float rightMovementRate = (1 - v2.y) * offset[2].y + v2.y * offset[3].y;

            // Blending again across the other axis gives each corner exactly its own offset: with
            // only leftTopOffset = (10, 0), the top-left vertex moves 10 right, a centre vertex
            // moves 2.5 (0.5 × 0.5 × 10) and the bottom edge stays put.
            float xCor = topMovementRate * (1 - v2.y) + bottomMovementRate * v2.y;
            float yCor = leftMovementRate * (1 - v2.x) + rightMovementRate * v2.x;
            // The computed shift is added to the position.
            Vector3 v = new Vector3(xCor, yCor);

            // UIVertex is a struct, so a new one is stored back into the list; only its position
            // differs.
            verts[i] = new UIVertex()
            {
                position = verts[i].position + v,
                normal = verts[i].normal,
                tangent = verts[i].tangent,
                color = verts[i].color,
                uv0 = verts[i].uv0,
                uv1 = verts[i].uv1,
                uv2 = verts[i].uv2,
                uv3 = verts[i].uv3
            };
        }
    }

    /// <summary>
    /// 領域を取得
    /// </summary>
    /// <param name="verts"></param>
    /// <returns></returns>
    protected Vector3[] GetBounds(System.Collections.Generic.List<UIVertex> verts)
    {
        int count = verts.Count;
        Vector3[] posAry = new Vector3[count];

        for (int i = 0; i < count; i++)
        {
            posAry[i] = verts[i].position;
        }

        return GetBounds(posAry);
    }

    /// <summary>
    /// Vector3配列から領域を取得（UIVertex取得できない場合用）
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    protected Vector3[] GetBounds(Vector3[] points)
    {
        // Min and max start at zero, so the box always contains the local origin; a mesh lying
        // wholly right of the pivot still gets a left edge at x = 0.
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;

        for (int i = 0; i < points.Length; i++)
        {
            min.x = Mathf.Min(min.x, points[i].x);
            min.y = Mathf.Min(min.y, points[i].y);
            min.z = Mathf.Min(min.z, points[i].z);
            max.x = Mathf.Max(max.x, points[i].x);
            max.y = Mathf.Max(max.y, points[i].y);
            max.z = Mathf.Max(max.z, points[i].z);
        }

        // Corners run min-min, min-max, max-min, max-max, all at the minimum z; GetSize relies on
        // the first and last being opposite corners.
        Vector3[] bounds = new Vector3[4];
        bounds[0] = new Vector3(min.x, min.y, min.z);
        bounds[1] = new Vector3(min.x, max.y, min.z);
        bounds[2] = new Vector3(max.x, min.y, min.z);
        bounds[3] = new Vector3(max.x, max.y, min.z);

        return bounds;
    }

    /// <summary>
    /// staet~endの差を取得
    /// </summary>
    /// <param name="bounds"></param>
    /// <returns></returns>
    protected Vector3 GetSize(Vector3[] bounds)
    {
        // For x from -50 to 50 and y from -20 to 20 this yields (100, 40, 0).
        return bounds[bounds.Length - 1] - bounds[0];
    }

    /// <summary>
    /// 正規化
    /// </summary>
    /// <param name="val"></param>
    /// <param name="startVal"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    protected float GetNormalizedValue(float val, float startVal, float length)
    {
        // Maps startVal to 0 and startVal + length to 1; val 30, start 10, length 40 give 0.5.
        return (val - startVal) / length;
    }

    /// <summary>
    /// Vector3正規化
    /// </summary>
    /// <param name="point"></param>
    /// <param name="startPoint"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    protected Vector3 GetNormalizedVector(Vector3 point, Vector3 startPoint, Vector3 distance)
    {
        Vector3 normalizedVec = Vector3.zero;
        normalizedVec.x = GetNormalizedValue(point.x, startPoint.x, distance.x);
        normalizedVec.y = GetNormalizedValue(point.y, startPoint.y, distance.y);
        normalizedVec.z = GetNormalizedValue(point.z, startPoint.z, distance.z);
        return normalizedVec;
    }

    /// <summary>
    /// Vector値をスケーリング
    /// </summary>
    /// <param name="point"></param>
    /// <param name="startPoint"></param>
    /// <param name="distance"></param>
    /// <returns></returns>
    protected Vector3 GetScaledPosition(Vector3 point, Vector3 startPoint, Vector3 distance)
    {
        // Multiplies the point component-wise by its own normalized position: point (4, 0, 0) with
        // a zero start and distance (8, 1, 1) normalizes to (0.5, 0, 0) and scales to (2, 0, 0).
        return Vector3.Scale(point, GetNormalizedVector(point, startPoint, distance));
    }
}
