/*
 * Static texture helpers. They save, load, delete and check PNGs on paths relative to
 * Application.persistentDataPath, and they also clone, scale, read back render textures and
 * estimate memory size. The relative-path methods all resolve through GetFilePathForPNG. Save and
 * load catch file errors, log them and return false or null instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;

public sealed class TextureUtils {

    /// <summary>
    /// 1024 times 1024 bytes.
    /// </summary>
    private const float BYTES_PER_MEGABYTE = 1048576;

    public static bool SavePNG(Texture2D texture, string relativePath) {
        string fullPath = GetFilePathForPNG(relativePath);
        return SaveTextureAsPNG(texture, fullPath);
    }

    public static Texture2D LoadPNG(string relativePath) {
        string fullPath = GetFilePathForPNG(relativePath);
        return LoadPNGAsTexture(fullPath);
    }

    public static bool SaveTextureAsPNG(Texture2D texture, string fullPath) {
        try {
            File.WriteAllBytes(fullPath, texture.EncodeToPNG());
            Debug.Log("texture was successfuly saved at path = " + fullPath);
            return true;
        } catch(Exception e) {
            Debug.LogError("Can not save png, error = " + e);
        }
        return false;
    }

    /// <summary>
    /// A missing or unreadable file ends as a logged error and null.
    /// </summary>
    public static Texture2D LoadPNGAsTexture(string fullPath) {
        try {
            byte[] byteArray = File.ReadAllBytes(fullPath);
            return TextureFromBytes(byteArray, fullPath);
        } catch(Exception e) {
            Debug.LogError("Can not load png, error = " + e);
        }
        return null;
    }

    public static string GetFilePathForPNG(string relativePath) {
        return Path.Combine(Application.persistentDataPath, relativePath);
    }

    public static void DeletePNG(string relativePath) {
        string filePath = GetFilePathForPNG(relativePath);
        if(File.Exists(filePath)) {
            File.Delete(filePath);
        } 
    }

    public static bool ExistsPNG(string relativePath) {
        string filePath = GetFilePathForPNG(relativePath);
        return File.Exists(filePath);
    }

    public static Texture2D TextureFromBytes(byte[] bytes, string name) {
        // Starts as a 1x1 placeholder; LoadImage replaces its size and contents from the encoded
        // bytes, and the texture is returned either way.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.name = name;
        texture.LoadImage(bytes);
        return texture;
    }

    public static bool IsErrorImage(Texture2D texture) {
        // Any texture under 16 pixels on both sides is destroyed and reported as an error image,
        // so callers must drop their reference on true. For example, 8x8 is destroyed and 8x32 is
        // kept.
        if(texture.width < 16 && texture.height < 16) {
            UnityEngine.Object.DestroyImmediate(texture, true);
            return true;
        }
        return false;
    }

    //copies pixels from rendertexture to texture2d, strats from dest texture position
    public static void CopyRenderTextureToTexture2D(RenderTexture renderTexture, Texture2D texture, Rect origin, Vector2 dest) {
        // ReadPixels reads from the active render texture, so it is set first and cleared
        // afterwards; origin is in render-texture pixels, and dest is where the block lands.
        RenderTexture.active = renderTexture;
        texture.ReadPixels(origin, (int) dest.x, (int) dest.y, false);
        texture.Apply(false, false);
        RenderTexture.active = null;
    }

    public static Texture2D CloneTexture(Texture2D texture) {
        // Copies only mip level 0, into a texture without mipmaps; GetPixels and SetPixels need a
        // readable texture.
        Texture2D newTexture = new Texture2D(texture.width, texture.height, texture.format, false);
        newTexture.name = texture.name + "_clone";
        newTexture.SetPixels(texture.GetPixels(0), 0);
        newTexture.Apply(false, false);
        return newTexture;
    }

    public static float GetTextureMegabytes(Texture texture) {
        Texture2D texture2D = texture as Texture2D;
        // Formats not listed keep this 4-byte default.
        float bytesPerPixel = 4;
        if(texture2D) {
            switch(texture2D.format) {
                case TextureFormat.Alpha8: bytesPerPixel = 1; break;
                case TextureFormat.ARGB32: bytesPerPixel = 4; break;
                case TextureFormat.ARGB4444: bytesPerPixel = 2; break;
                case TextureFormat.ATC_RGB4: bytesPerPixel = 1.5f; break;
                case TextureFormat.ATC_RGBA8: bytesPerPixel = 4; break;
                case TextureFormat.BGRA32: bytesPerPixel = 4; break;
                case TextureFormat.DXT1: bytesPerPixel = 0.5f; break;
                case TextureFormat.DXT5: bytesPerPixel = 1; break;
                case TextureFormat.ETC_RGB4: bytesPerPixel = 1.5f; break;
                case TextureFormat.PVRTC_RGB2: bytesPerPixel = 0.25f; break;
                case TextureFormat.PVRTC_RGB4: bytesPerPixel = 0.5f; break;
                case TextureFormat.PVRTC_RGBA2: bytesPerPixel = 0.25f; break;
                case TextureFormat.PVRTC_RGBA4: bytesPerPixel = 0.5f; break;
                case TextureFormat.RGB24: bytesPerPixel = 3; break;
                case TextureFormat.RGB565: bytesPerPixel = 2; break;
                case TextureFormat.RGBA32: bytesPerPixel = 4; break;
            }
            if(texture2D.mipmapCount > 1) {
                // Mipmaps add about a third; for example, 1024x1024 ARGB32 is 4 MB, or about 5.32
                // MB with mipmaps.
                return (float) (texture.width * texture.height * bytesPerPixel * 1.33) / BYTES_PER_MEGABYTE;
            } 
        }
        return (float) (texture.width * texture.height * bytesPerPixel) / BYTES_PER_MEGABYTE;
    }

    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
        Texture2D scaledTexture = new Texture2D(targetWidth, targetHeight, TextureFormat.ARGB32, false);
        scaledTexture.name = source.name + "_scale";

        Color[] pixels = scaledTexture.GetPixels(0);

        // The step reduces to 1/targetWidth, giving evenly spaced UVs; with targetWidth 4 the
        // samples fall at u = 0, 0.25, 0.5 and 0.75, never at 1.
        float sourceXStep = 1.0f / (float) source.width * ((float) source.width / (float) targetWidth);
        float sourceYStep = 1.0f / (float) source.height * ((float) source.height / (float) targetHeight);

        for(int i = 0; i < pixels.Length; i++) {
            // i modulo width gives the column and integer division gives the row, which matches
            // the row-major order of GetPixels.
            float sourceX = sourceXStep * ((float) i % (float) targetWidth);
            float sourceY = sourceYStep * Mathf.Floor((float) (i / targetWidth));
            // Bilinear sampling blends neighbouring source pixels; the source must be readable.
            pixels[i] = source.GetPixelBilinear(sourceX, sourceY);
        }

        scaledTexture.SetPixels(pixels, 0);
        scaledTexture.Apply();

        return scaledTexture;
    }
}
