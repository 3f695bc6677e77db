using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Converts a sprite (or a full image) into mesh data, an opaque mesh and a translucent mesh
/// </summary>
public class SpriteMeshBuilder
{
	private const float ALPHA_OFF =  0.01f;
	private const float ALPHA_ON =  0.8f;

	public static int translucentTriangles;
	public static int opaqueTriangles = 0;

	private static MeshData translucentMesh;
	private static MeshData opaqueMesh;

	/// <summary>
	/// A rectangle of the source pixel grid, classified by its alpha and split in two until each
	/// part is either clearly opaque, clearly transparent or at the minimum size.
	/// </summary>
	private class Node
	{
		private const int MAX_POLYGON_WIDTH =  128;
		private const int MAX_POLYGON_HEIGHT =  128;

		private Node[] children;

		private int startx;
		private int starty;
		private int width;
		private int height;
		/// <summary>
		/// Row length of the full pixel array, so pixel (x, y) is at x + y * pitch.
		/// </summary>
		private int pitch;

		private Color[] pixels;

		public Node(int __x, int __y, int __width, int __height, Color[] __pixels, int __pitch)
		{
			startx = __x;
			starty = __y;
			width = __width;
			height = __height;
			pitch = __pitch;
			pixels = __pixels;
		}

		public override string ToString()
		{
			return "("+startx+","+starty+","+width+","+height+")";
		}

		public void Process()
		{
			int left = startx;
			int right = startx+width-1;
			int top = starty;
			int bottom = starty+height-1;

			// A cheap first test using the four corner pixels only; the full scan below confirms
			// the result.
			float a0 = pixels[left+(top*pitch)].a;
			float a1 = pixels[right+(top*pitch)].a;
			float a2 = pixels[right+(bottom*pitch)].a;
			float a3 = pixels[left+(bottom*pitch)].a;

			// average the alpha of the corner pixels
			float avg = (a0+a1+a2+a3)/4.0f;

			// if the average is translucent then we need to inspect further
			if ((avg>ALPHA_OFF) && (avg<ALPHA_ON))
			{
				// segment further
				Split();
			}

			// long if below will be treated as an opacque polygon and 
			// the else if below will be just ignored and not added to the mesh
			else if (avg>ALPHA_ON)
			{
				// Only written, never read.
				float minAlpha = float.MaxValue;

				// for all the pixles in this square
				for (int y=top; y<=bottom; y++)
				{
					for (int x=left; x<=right; x++)
					{
						float alpha = pixels[x+(y*pitch)].a;
						minAlpha = Mathf.Min(minAlpha, alpha);

						// if at least one pixle is transparent then
						// we have to segment further
						if (alpha<ALPHA_ON)
						{
							// segment further
							Split();
							
							// subdivide no more
							return;
						}
					}
				}

				// if the polygon is too large (width or height) then
				// we have to segment further (for unity)
				if ((width>MAX_POLYGON_WIDTH) ||
				    (height>MAX_POLYGON_HEIGHT))
				{
					// segment further
					Split();
					
					// subdivide no more
					return;
				}

				// Reached only when every pixel is at least 0.8 alpha and the quad fits the size
				// limit.
				CreateOpaquePoly();
			}
			else
			{
				// makes sure all pixles are below ALPHA_OFF (although avg
				// is, so this simply does a double check that the average
				// was below ALPHA_OFF!

				float maxAlpha = float.MinValue;
				
				// for all the pixles in this square
				for (int y=top; y<=bottom; y++)
				{
					for (int x=left; x<=right; x++)
					{
						float alpha = pixels[x+(y*pitch)].a;
						maxAlpha = Mathf.Max(maxAlpha, alpha);
						
						// if at least one pixle is visible then
						// we have to segment further
						if (alpha>ALPHA_OFF)
						{
							// segment further
							Split();
							
							// subdivide no more
							return;
						}
					}
				}
				// ignore completely transparent polygon
			}
		}

		/// <summary>
		/// Halves the longer side when it is wider than tall and at least 128 wide; otherwise
		/// halves the height when it is at least 64.
		/// </summary>
		private void Split()
		{
			const int minSplitWidth =  64;
			const int minSplitHeight =  32;

			// subdivide the width
			if (width>height && width>=(minSplitWidth*2))
			{
				children = new Node[2];

				int childWidth = width/2;
				// The second half takes the odd pixel, so 129 splits into 64 and 65 with no gap.
				int childWidth2 = width-childWidth;

				children[0] = new Node(startx,starty,childWidth,height,pixels,pitch);
				children[1] = new Node(startx+childWidth,starty,childWidth2,height,pixels,pitch);

				children[0].Process();
				children[1].Process();
			}

			// subdivide the height
			else if (height>=(minSplitHeight*2))
			{
				children = new Node[2];

				int childHeight = height/2;
				int childHeight2 = height-childHeight;

				children[0] = new Node(startx,starty,width,childHeight,pixels,pitch);
				children[1] = new Node(startx,starty+childHeight,width,childHeight2,pixels,pitch);

				children[0].Process();
				children[1].Process();
			}

			// reached the smallest we are allowed to go
			else
			{
				// Nodes too small to split become translucent quads even if part of their area is
				// empty.
				CreateTranslucentPoly();
			}
		}

		/// <summary>
		/// Appends a quad and two triangles to the shared translucent mesh, in pixel coordinates
		/// until BuildMesh normalizes them.
		/// </summary>
		private void CreateTranslucentPoly()
		{
			translucentTriangles += 2;
			
			List<Vector3> vertices = translucentMesh.vertices;
			List<Vector2> uvs = translucentMesh.uvs;
			List<int> triangles = translucentMesh.triangles;
			
			int index = vertices.Count;

			// Vertices run corner to corner around the quad, and the two triangles share the
			// diagonal from index to index+2.
			vertices.Add(new Vector3(	startx,			starty,0));
			vertices.Add(new Vector3(	startx, 		starty+height,0));
			vertices.Add(new Vector3(	startx+width,	starty+height,0));
			vertices.Add(new Vector3(	startx+width,	starty,0));
			
			// since the Y is flipped we have to flip the texture coordinate as well
			uvs.Add(new Vector2(startx,starty));
			uvs.Add(new Vector2(startx,starty+height));
			uvs.Add(new Vector2(startx+width,starty+height));
			uvs.Add(new Vector2(startx+width,starty));
			
			triangles.Add(index);
			triangles.Add(index+1);
			triangles.Add(index+2);
			
			triangles.Add(index+2);
			triangles.Add(index+3);
			triangles.Add(index);
		}

		private void CreateOpaquePoly()
		{
			opaqueTriangles += 2;
			
			List<Vector3> vertices = opaqueMesh.vertices;
			List<Vector2> uvs = opaqueMesh.uvs;
			List<int> triangles = opaqueMesh.triangles;
			
			int index = vertices.Count;

			vertices.Add(new Vector3(	startx,			starty,0));
			vertices.Add(new Vector3(	startx, 		starty+height,0));
			vertices.Add(new Vector3(	startx+width,	starty+height,0));
			vertices.Add(new Vector3(	startx+width,	starty,0));

			// since the Y is flipped we have to flip the texture coordinate as well
			uvs.Add(new Vector2(startx,starty));
			uvs.Add(new Vector2(startx,starty+height));
			uvs.Add(new Vector2(startx+width,starty+height));
			uvs.Add(new Vector2(startx+width,starty));

			triangles.Add(index);
			triangles.Add(index+1);
			triangles.Add(index+2);
			
			triangles.Add(index+2);
			triangles.Add(index+3);
			triangles.Add(index);
		}
	}

	private Node _root;

	/// <summary>
	/// Writes to static mesh fields, so builds must not overlap, and a second build replaces the
	/// meshes of the first.
	/// </summary>
	public void BuildMesh(ColorBuffer __sourceTex, out MeshData __opaque, out MeshData __translucent)
	{
		Color[] colors = __sourceTex.GetPixels();

		translucentMesh = new MeshData();
		opaqueMesh = new MeshData();

		// The triangle counters are static and hold the totals of the most recent build.
		opaqueTriangles = 0;
		translucentTriangles = 0;

		// Pitch equals the texture width, so the pixel array must be stored row after row.
		_root = new Node(0,0,__sourceTex.width,__sourceTex.height,colors,__sourceTex.width);

		_root.Process();
		
		// Vertices and UVs are built in pixel units and scaled by the texture size only after the
		// whole tree is processed.
		translucentMesh.NormalizeVertices(__sourceTex.width,__sourceTex.height);
		translucentMesh.NormalizeUVs(__sourceTex.width,__sourceTex.height);
		
		opaqueMesh.NormalizeVertices(__sourceTex.width,__sourceTex.height);
		opaqueMesh.NormalizeUVs(__sourceTex.width,__sourceTex.height);
		
		__opaque = opaqueMesh;
		__translucent = translucentMesh;
	}
}
