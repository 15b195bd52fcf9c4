/*
 * Builds a preview mesh and material from a tk2d sprite definition and draws it at a transform
 * while the game is not playing. Either SetSprite overload copies the definition's positions, UVs
 * and indices into a new Mesh, destroying the previous one first, and keeps the definition's
 * material. DrawGizmos then sets that material's first pass and draws the mesh with the
 * transform's local-to-world matrix.
 */
using UnityEngine;

namespace Alpha {
	public class GizmosSprite {
		private Material _previewMaterial = null;
		private Mesh _previewMesh = null;

		private string _tk2dAtlasPath = null;
		private string _tk2dSpriteName = null;

		public GizmosSprite() {

		}

		public void SetSprite(string tk2dAtlasPath, string tk2dSpriteName) {
			// Matching path and name return early, so an unchanged sprite does not rebuild the
			// mesh.
			if (tk2dAtlasPath == _tk2dAtlasPath && tk2dSpriteName == _tk2dSpriteName) {
				return;
			}

			try {
				// Any exception from loading the atlas or reading the definition goes to the
				// catch, which clears the material.
				tk2dSpriteCollectionData atlas = Resources.Load<tk2dSpriteCollectionData>(tk2dAtlasPath);
				tk2dSpriteDefinition def = atlas.GetSpriteDefinition(tk2dSpriteName);
			
				// destroy the old mesh
				if (_previewMesh != null) {
					// DestroyImmediate is used because deferred Destroy is not allowed in edit
					// mode.
					Object.DestroyImmediate(_previewMesh);
				}
				
				// create a new mesh
				_previewMesh = new Mesh();
				_previewMesh.vertices = def.positions;
				_previewMesh.uv = def.uvs;
				// Triangles are assigned after vertices so every index already refers to an
				// existing vertex.
				_previewMesh.triangles = def.indices;
			
				_previewMaterial = def.material;
			} catch {
				// With the material cleared DrawGizmos draws nothing, though the mesh from an
				// earlier call stays.
				_previewMaterial = null;
				_tk2dAtlasPath = null;
				_tk2dSpriteName = null;
			}
		}

		private void OnDisable() {
			if(_previewMesh != null) {
				Object.DestroyImmediate(_previewMesh);
				_previewMesh = null;
			}
		}

		public void SetSprite(tk2dSpriteCollectionData atlas, string tk2dSpriteName) {
			// A null atlas returns at once and keeps the current preview.
			if(atlas == null || (atlas.assetName == _tk2dAtlasPath && tk2dSpriteName == _tk2dSpriteName)) {
				// we already have the sprite set, no need to do anything
				return;
			}

			try {
				tk2dSpriteDefinition def = atlas.GetSpriteDefinition(tk2dSpriteName);
			
				// destroy the old mesh
				if(_previewMesh != null) {
					Object.DestroyImmediate(_previewMesh);
				}
				
				// create a new mesh
				_previewMesh = new Mesh();
				_previewMesh.vertices = def.positions;
				_previewMesh.uv = def.uvs;
				_previewMesh.triangles = def.indices;
			
				_previewMaterial = def.material;
			} catch {
				_previewMaterial = null;
				_tk2dAtlasPath = atlas.name;
				_tk2dSpriteName = null;
			}
		}

		public void DrawGizmos(Transform transform, bool drawNow = false) {
			if(!Application.isPlaying && _previewMaterial) {
				// draw prop at that position and scale
				_previewMaterial.SetPass(0);
				Graphics.DrawMeshNow(_previewMesh, transform.localToWorldMatrix);
			}
		}
	}
}
