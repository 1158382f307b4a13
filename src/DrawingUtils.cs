/*
 * Pixel-level brush helpers on Texture2D. DrawTexture blends a brush texture into a buffer at a
 * position, and DrawTextureLine stamps the brush along a segment. CopyTextureFromTexture builds a
 * new texture from the buffer's colours masked by the brush's alpha. DrawTexture only sets pixels,
 * so callers must Apply the buffer afterwards.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class DrawingUtils {
    public static bool DrawTextureLine(Texture2D texture, Texture2D buffer, Vector2 position1, Vector2 position2, float distance, bool eraser = false) {
        // Spacing is distance pixels expressed as a fraction of the segment. For example, distance
        // 2 over a 10-pixel segment gives a step of 0.2 and stamps at 0, 0.2, 0.4, 0.6 and 0.8,
        // never at the end point. Equal points make the step infinite, giving one stamp at
        // position1.
        float step = distance / (position1 - position2).magnitude;
        bool valueChanged = false;
        for(float f = 0; f < 1; f += step) {
            Vector2 position = Vector2.Lerp(position1, position2, f);
            valueChanged |= DrawTexture(texture, buffer, position, eraser);
        }
        return valueChanged;
    }

    public static bool DrawTexture(Texture2D texture, Texture2D buffer, Vector2 position, bool eraser = false) {
        // The destination is clamped into the buffer, and a negative position shifts the read into
        // the brush instead; for example, x -5 gives destX 0 and originX 5.
        int destX = (int)Mathf.Clamp(position.x, 0, buffer.width);
        int destY = (int)Mathf.Clamp(position.y, 0, buffer.height);
        int originX = (int)Mathf.Clamp(destX - position.x, 0, texture.width);
        int originY = (int)Mathf.Clamp(destY - position.y, 0, texture.height);
        float lengthW1 = Mathf.Min(buffer.width - destX, buffer.width);
        float lengthH1 = Mathf.Min(buffer.height - destY, buffer.height);
        float lengthW2 = Mathf.Min(texture.width - originX, texture.width);
        float lengthH2 = Mathf.Min(texture.height - originY, texture.height);

        // The overlap is the smaller of what remains in the buffer from destX and in the brush
        // from originX.
        int newWidth = (int)Mathf.Min(lengthW1, lengthW2);
        int newHeight = (int)Mathf.Min(lengthH1, lengthH2);
        // Shrinks the region by one pixel on every side, so the brush's outermost rows and columns
        // never reach the buffer; an overlap under 3 pixels wide or tall draws nothing.
        newWidth -= 2;
        newHeight -= 2;
        originX++;
        originY++;
        destX++;
        destY++;

        if(newWidth > 0 && newHeight > 0) {

            Color[] bufferColors = buffer.GetPixels(destX, destY, newWidth, newHeight, 0);
            Color[] newDrawing = texture.GetPixels(originX, originY, newWidth, newHeight, 0);
            int pixelsMaskLength = bufferColors.Length;

            if(eraser) {
                for(int i = 0; i < pixelsMaskLength; i ++) {
                    // Fades buffer pixels toward transparent in proportion to brush alpha; a brush
                    // alpha of 1 clears the pixel fully.
                    bufferColors[i] = Color.Lerp(bufferColors[i], Color.clear, newDrawing[i].a);
                }
            }else {
                for(int i = 0; i < pixelsMaskLength; i++) {
                    Color bufferColor = bufferColors[i];
                    Color newDrawingColor = newDrawing[i];

                    // Mixes by brush alpha and keeps the higher alpha, so drawing never lowers the
                    // buffer's opacity.
                    newDrawingColor = Color.Lerp(bufferColor, newDrawingColor, newDrawingColor.a);
                    newDrawingColor.a = Mathf.Max(bufferColor.a, newDrawingColor.a);
                    bufferColors[i] = newDrawingColor;
                }
            }

            buffer.SetPixels(destX, destY, newWidth, newHeight, bufferColors, 0);
            // True means pixels were written; DrawTextureLine ORs these results together.
            return true;

        }
        return false;
    }

    public static Texture2D CopyTextureFromTexture(Texture2D texture, Texture2D buffer, Vector2 position) {
        int destX = (int)Mathf.Clamp(position.x, 0, buffer.width);
        int destY = (int)Mathf.Clamp(position.y, 0, buffer.height);
        int originX = (int)Mathf.Clamp(destX - position.x, 0, texture.width);
        int originY = (int)Mathf.Clamp(destY - position.y, 0, texture.height);
        float lengthW1 = Mathf.Min(buffer.width - destX, buffer.width);
        float lengthH1 = Mathf.Min(buffer.height - destY, buffer.height);
        float lengthW2 = Mathf.Min(texture.width - originX, texture.width);
        float lengthH2 = Mathf.Min(texture.height - originY, texture.height);

        int newWidth = (int)Mathf.Min(lengthW1, lengthW2);
        int newHeight = (int)Mathf.Min(lengthH1, lengthH2);
        // The result is brush-sized, and only the overlap is filled; without an overlap it is
        // returned with nothing set or applied.
        Texture2D copiedTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        if(newWidth > 0 && newHeight > 0) {
            Color[] pixelsMask = buffer.GetPixels(destX, destY, newWidth, newHeight, 0);
            Color[] pixelsTexture = texture.GetPixels(originX, originY, newWidth, newHeight, 0);

            for(int i = 0; i < pixelsMask.Length; i++) {
                Color color = pixelsMask[i];
                // Keeps the buffer's colour but takes its alpha from the brush.
                color.a = pixelsTexture[i].a;
                pixelsTexture[i] = color;
            }
            Debug.Log("newDestX = " + destX + " newDestY = " + destY + " newOriginX = " + originX + " newOriginY = " + originY + " newWidth = " + newWidth + " newHeight = " + newHeight);
            // Written at the brush-side origin, so the result lines up with the brush texture
            // rather than the buffer.
            copiedTexture.SetPixels(originX, originY, newWidth, newHeight, pixelsTexture, 0);
            copiedTexture.Apply();
        }
        return copiedTexture;
    }
}
