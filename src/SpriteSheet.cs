/*
 * Plays a flipbook by pointing the mesh's four UVs at one cell of a grid texture, picked from
 * level time and frame rate.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
	public int _uvTieX = 8;
	public int _spritePxWidth = 256;
	public int _spritePxHeight = 256;

	private Vector2 _size;
	public int spriteCount=10;
	public int _fps = 10;
	private float iX;
    private float iY = 1f;
	private Renderer _myRenderer;
	private int _lastIndex = -1;

    private Vector2[] uvs = new Vector2[4];
    private Mesh mesh;

	void Start() {

		_myRenderer = this.GetComponent<Renderer>();
        Vector2 texSize = new Vector2(_myRenderer.material.mainTexture.width, _myRenderer.material.mainTexture.height);
		// Cell size as a UV fraction, e.g. 256 / 2048 = 0.125.
		_size = new Vector2(_spritePxWidth / texSize.x, _spritePxHeight / texSize.y);

		if (!_myRenderer) enabled = false;

        mesh = GetComponent<MeshFilter>().mesh;

		SetImage();
	}

	void Update() {
		SetImage();
	}


	void SetImage() {

		// E.g. 2.35 s at 10 fps gives 23, and 23 % 10 = 3.
		int index = (int)(Time.timeSinceLevelLoad * _fps) % spriteCount;

		if (index != _lastIndex) {

			iX = index % _uvTieX;// Set the X, Y pos of the UVTexCoords
            // Integer division picks the row; row 0 gets iY 1, counting down from the texture top.
            iY = Mathf.Floor(index / _uvTieX) + 1;


            // UVs start at the bottom-left, so the cell's lower edge sits iY cell heights below 1.
            Vector2 displaySize = new Vector2(iX * _size.x, 1.0f - _size.y * iY);
            uvs[0].x = displaySize.x;
            uvs[0].y = displaySize.y;
            uvs[1].x = displaySize.x + _size.x;
            uvs[1].y = displaySize.y + _size.y;
            uvs[2].x = displaySize.x + _size.x;
            uvs[2].y = displaySize.y;
            uvs[3].x = displaySize.x;
            uvs[3].y = displaySize.y + _size.y;
            mesh.uv = uvs;
            _lastIndex = index;

		}
	}
}
