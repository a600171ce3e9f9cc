using UnityEngine;

public class AniSprite: MonoBehaviour {
	
	public void AnimateSprite(int columnSize, int rowSize,int colFrameStart,int rowFrameStart,int totalFrames,int framesPerSecond){
		
		// Frame index comes from global time, so every sprite using the same rate shows the same
		// frame.
		int index  = (int)(Time.time * framesPerSecond);
		// repeat when exhausting all frames
        index = index % totalFrames;
		
		// Size of every tile
		Vector2 size = new Vector2 (1.0f / columnSize, 1.0f / rowSize);
		
		// split into horizontal and vertical index
		float colFrame = index % columnSize;
        // Integer division, so row advances once per full column. With columnSize 4, index 6 gives
        // column 2, row 1.
        float rowFrame = index / columnSize;
		
		// build offset
		// v coordinate is 1.0-uv offset since uv coordinate is bottom left oring
		Vector2 offset = new Vector2 ((colFrame + colFrameStart) * size.x, 1.0f - size.y - (rowFrame + rowFrameStart) * size.y);
		
		// Accessing renderer.material gives this object its own material instance, so other
		// objects sharing the material are not shifted.
		renderer.material.mainTextureOffset = offset;
		renderer.material.mainTextureScale =  size;
	}
}
