/*
 * Scrolls texture offsets on a renderer's shared material. A static dictionary keyed by material
 * name makes many objects that share one material advance it only once per frame. The first Update
 * for a name sets its entry to true and moves the offsets, later Updates skip it, and LateUpdate
 * resets the entry to false.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharedMaterialWithMultipleMovingTextures : MonoBehaviour
{
	[System.Serializable]
	public class MovingTextureContainer
	{
		public string textureName;
		public bool yMove;
		public bool xMove;
		public float ySpeed;
		public float xSpeed;
	}
	protected string _sharedMaterialNameCache;
	/// <summary>
	/// Keyed by material name, so distinct materials with the same name share one entry.
	/// </summary>
	public static Dictionary<string, bool> updatedMaterials = new Dictionary<string, bool>();
	protected Renderer _myRenderer;
	[SerializeField]
	private MovingTextureContainer[] _movingTextures;
	/// <summary>
	/// Update moves offsets only while this is true; it starts true and only subclasses can change
	/// it.
	/// </summary>
	protected bool _ignorePause = true;

	public virtual Material AffectedMaterial
	{
		get
		{
			return _myRenderer.sharedMaterial;
		}
	}

	protected void Start()
	{
		_myRenderer = GetComponent<Renderer>();
		_sharedMaterialNameCache = _myRenderer.sharedMaterial.name;
		if (!updatedMaterials.ContainsKey(_sharedMaterialNameCache))
		{
			updatedMaterials.Add(_sharedMaterialNameCache, false);
		}
	}

	protected void Update()
	{
		if (_ignorePause)
		{
			if (updatedMaterials.ContainsKey(_sharedMaterialNameCache) && !updatedMaterials[_sharedMaterialNameCache])
			{
				UpdateOffset();
			}
		}
	}

	protected void UpdateOffset()
	{
		// Marked before the loop so that other objects with this material skip it for the rest of
		// the frame.
		updatedMaterials[_sharedMaterialNameCache] = true;
		for (int i = 0; i < _movingTextures.Length; i++)
		{
			// Texture names that the material lacks are skipped.
			if (!AffectedMaterial.HasProperty(_movingTextures[i].textureName))
			{
				continue;
			}

			Vector2 offset = AffectedMaterial.GetTextureOffset(_movingTextures[i].textureName);
			if (_movingTextures[i].yMove)
			{
				// Speed is in offset units per second; for example ySpeed 0.5 at a deltaTime of
				// 0.02 adds 0.01.
				offset.y += _movingTextures[i].ySpeed * Time.deltaTime;
			}

			if (_movingTextures[i].xMove)
			{
				offset.x += _movingTextures[i].xSpeed * Time.deltaTime;
			}

			AffectedMaterial.SetTextureOffset(_movingTextures[i].textureName, offset);
		}
	}

	protected void LateUpdate()
	{
		if (updatedMaterials.ContainsKey(_sharedMaterialNameCache))
		{
			updatedMaterials[_sharedMaterialNameCache] = false;
		}
	}
}
