/*
 * Shows a texture on a quad it builds itself through one of two MeshUtility calls chosen by
 * _stretchToFit, and keeps the quad's vertex colour and the material's saturation in step. It is a
 * serializable plain class, so its owner must call OnDestroy and OnDrawGizmos. UpdateTexture is
 * the central path: it assigns the texture, replaces the quad, and reapplies the stored colour and
 * saturation, so those can be set before any mesh exists.
 */
using UnityEngine;

using ValneZo;

namespace ValneZo
{
	[System.Serializable]
	public class TextureImageComponent 
	{
		[SerializeField]	private Transform 		_transform;
		
		[SerializeField]	private Vector2 		_size;
		[SerializeField]	private Color 			_color 			= Color.white;
		[SerializeField]	private bool			_stretchToFit;
		
		[SerializeField]	private MeshRenderer 	_meshRenderer;
		[SerializeField]	private MeshFilter 		_meshFilter;
		[SerializeField]	private Shader			_shader;
		
		private 			Color[] 				_colors;
		private 			float 					_saturation;
		private 			Mesh 					_createdMesh;

		public Transform transform { get { return _transform; } set { _transform = value; } }
		
		public Vector2 size 		{ get { return _size; } set	{ _size = value; } }
		
		public MeshRenderer meshRenderer 	{ get { return _meshRenderer; } set	{ _meshRenderer = value; } }
		public MeshFilter meshFilter		{ get { return _meshFilter; } set	{ _meshFilter = value; } }
		public Shader shader				{ get { return _shader; } set		{ _shader = value; } }
		
		public Color color
		{
			get { return _color; }
			set 
			{ 
				// Ignores changes of 0.01 or less in every channel, so assigning a nearly equal
				// colour does not rewrite the mesh.
				if( Mathf.Abs( _color.r - value.r ) > 0.01f || 
					Mathf.Abs( _color.g - value.g ) > 0.01f || 
					Mathf.Abs( _color.b - value.b ) > 0.01f || 
					Mathf.Abs( _color.a - value.a ) > 0.01f )
				{
					SetColor( value );
				}
			}
		}
		private void SetColor( Color __color )
		{
			_color = __color;
			
			// The colour is stored even when there is no mesh, so UpdateTexture can apply it once
			// a quad exists; the four-entry array is reused across calls.
			if( mesh != null )
			{
				if( _colors == null || _colors.Length != 4 )
				{
					_colors = new Color[ 4 ];
				}
				_colors[ 0 ] = _color;
				_colors[ 1 ] = _color;
				_colors[ 2 ] = _color;
				_colors[ 3 ] = _color;
				
				mesh.colors = _colors;
			}
		}
		
		public Mesh mesh
		{
			get
			{
				if( meshFilter != null )
				{
					return meshFilter.sharedMesh;
				}
				
				return null;
			}
			set
			{
				if( meshFilter != null )
				{
					meshFilter.sharedMesh = value;
				}
			}
		}
		
		public Material material
		{
			// Renderer.material gives this renderer its own material instance on first access, so
			// saturation and shader changes stay on this renderer.
			get { return _meshRenderer.material; }
		}
		
		public Texture2D texture
		{
			get
			{
				if( _meshRenderer != null )
				{
					return _meshRenderer.material.mainTexture as Texture2D;
				}
				
				return null;
			}
			set
			{
				if( _meshRenderer != null )
				{
					_meshRenderer.material.mainTexture = value;
				}
			}
		}
		
		public void UpdateTexture( Texture2D texture )
		{
			UpdateTexture( texture, ( texture != null ) ? texture.GetSize() : Vector2.zero );
		}
		/// <summary>
		/// Builds a new quad sized to the texture each call; the quad built by the previous call is
		/// destroyed here.
		/// </summary>
		public void UpdateTexture( Texture2D texture, Vector2 textureSize )
		{
			this.texture = texture;
			
			if( ( texture != null ) && ( _meshRenderer != null ) )
			{
				_meshRenderer.material.shader = _shader;
				
				if( _createdMesh != null )
				{
					Object.Destroy( _createdMesh );
				}
				if( _stretchToFit )
				{
					// The mesh name reads _meshFilter.name, so this path needs a mesh filter.
					mesh = MeshUtility.CreateCenteredScaledMesh( size, textureSize, "TextureComponent " + _meshFilter.name );
				}
				else
				{
					mesh = MeshUtility.CreateCenteredClippedMesh( size, textureSize, "TextureComponent " + _meshFilter.name );
				}
				_createdMesh = mesh;
				// The new mesh gets the stored colour. Saturation is reapplied only when it is
				// above 0.
				SetColor( _color );
				if( _saturation > 0 )
				{
					SetSaturation( _saturation );
				}
			}
			else
			{
				// With no texture, the material is cleared and the mesh filter emptied.
				if( _meshRenderer != null )
				{
					_meshRenderer.material = null;
				}
				else
				{
					Debug.LogError( "Missing _meshrenderer!!!" );
				}
				mesh = null;
			}
		}
		
		public void DestroyTexture()
		{
			// Destroys the texture object itself before clearing, so callers must not keep using
			// it.
			if( texture != null )
			{
				Object.Destroy( texture );
			}
			
			UpdateTexture( null );
		}
		
		public void OnDestroy()
		{
			if( texture != null )
			{
				Object.Destroy( texture );
			}
			if( mesh != null )
			{
				Object.Destroy( mesh );
			}
		}
		
		public void OnDrawGizmos()
		{
			if( _transform != null )
				GizmoUtility.DrawCenteredSquare( transform, size );
		}
		
		public void SetAlpha( float alpha )
		{
			// Goes through the color setter, so alpha changes of 0.01 or less are dropped.
			color = color.SetAlpha( alpha );
		}
		
		public void SetSaturation( float saturation )
		{
			_saturation = saturation;
			material.SetFloat( "_Saturation", saturation );
		}
	}
}
