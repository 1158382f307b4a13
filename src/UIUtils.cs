/*
 * Computes one uniform scale that fits a size into a target size. With both axes, FitIn takes the
 * smaller ratio so the whole content fits inside, and FitOut takes the larger so it covers the
 * target. Horizontal or Vertical uses that single ratio.
 */
using UnityEngine;

public class UIUtils
{
    public enum HierarchyAttribute
    {
        Color
    }

    public enum FitAxes
    {
        Both,
        Horizontal,
        Vertical
    }

    public enum FitMode
    {
        FitOut,
        FitIn,
    }
    
    public static float GetFitScale(Vector2 originalSize, Vector2 fitSize, FitAxes fitAxes = FitAxes.Both, FitMode fitMode = FitMode.FitIn)
    {
        // For example, fitting 200x100 into 100x100 gives ratios of 0.5 and 1, so FitIn returns
        // 0.5 and FitOut returns 1. A zero original dimension makes its float ratio infinite or
        // NaN.
        float widthScale = fitSize.x / originalSize.x;
        float heightScale = fitSize.y / originalSize.y;
        float fitScale = 1;

        switch (fitAxes)
        {
            case FitAxes.Both:
                switch (fitMode)
                {
                    case FitMode.FitOut:
                        fitScale = Mathf.Max(widthScale, heightScale);
                        break;

                    case FitMode.FitIn:
                        fitScale = Mathf.Min(widthScale, heightScale);
                        break;
                }
                break;

            case FitAxes.Horizontal:
                fitScale = widthScale;
                break;

            case FitAxes.Vertical:
                fitScale = heightScale;
                break;
        }

        return fitScale;
    }
}
