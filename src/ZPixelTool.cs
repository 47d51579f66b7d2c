/*
 * Turns a texture into a square pixel-art texture with a reduced palette, and provides a CIELAB
 * color type for color distances. MakePixel samples the source aspect-fitted on white.
 * InsertPalette flattens each sample's alpha onto white and buckets it into the palette. MakePixel
 * then merges the closest palette pairs, by CIEDE2000 or a weighted RGB distance, until the color
 * budget is met, and writes a point-filtered texture. The palette and its counts are instance
 * state reset by each MakePixel call; FinalCount reports the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CIELAB color; the lowercase properties l, a, b read and write the same fields as L, A, B.
/// </summary>
public struct LABColor
{
    public float L;
    public float A;
    public float B;

    public LABColor(float l, float a, float b)
    {
        L = l;
        A = a;
        B = b;
    }

    /// <summary>
    /// Converts through FromColor; the input's alpha is ignored.
    /// </summary>
    public LABColor(Color col)
    {
        LABColor color = FromColor(col);
        L = color.l;
        A = color.a;
        B = color.b;
    }

    public float l { get => L; set => L = value; }

    public float a { get => A; set => A = value; }

    public float b { get => B; set => B = value; }

    public static LABColor Lerp(LABColor a, LABColor b, float t)
    {
        return new LABColor(
            Mathf.Lerp(a.l, b.l, t),
            Mathf.Lerp(a.a, b.a, t),
            Mathf.Lerp(a.b, b.b, t));
    }

    /// <summary>
    /// Lerps per component in LAB space, so the blend follows LAB rather than RGB; Mathf.Lerp
    /// clamps t to 0..1.
    /// </summary>
    public static UnityEngine.Color Lerp(UnityEngine.Color a, UnityEngine.Color b, float t)
    {
        return Lerp(FromColor(a), FromColor(b), t).ToColor();
    }

    /// <summary>
    /// Plain Euclidean LAB distance (CIE76).
    /// </summary>
    public static float Distance(LABColor a, LABColor b)
    {
        float result = Mathf.Sqrt(
            Mathf.Pow(a.l - b.l, 2) +
            Mathf.Pow(a.a - b.a, 2) +
            Mathf.Pow(a.b - b.b, 2)
        );

        return result;
    }

    /// <summary>
    /// sRGB to CIELAB with a D65 white: undo the sRGB curve, apply the linear-RGB-to-XYZ matrix,
    /// clamp to the white point, then the cube-root curve with its linear segment for small ratios.
    /// White gives x 0.9505, y 1, z 1.089, all ratios 1, so L 100 and a, b 0.
    /// </summary>
    public static LABColor FromColor(Color c)
    {
        float refX = 0.9505f;
        float refY = 1.0000f;
        float refZ = 1.089f;

        float var_R = c.r;
        float var_G = c.g;
        float var_B = c.b;

        float rr = (var_R > 0.04045f) ? Mathf.Pow((var_R + 0.055f) / 1.055f, 2.4f) : (var_R / 12.92f);
        float tg = (var_G > 0.04045f) ? Mathf.Pow((var_G + 0.055f) / 1.055f, 2.4f) : (var_G / 12.92f);
        float bb = (var_B > 0.04045f) ? Mathf.Pow((var_B + 0.055f) / 1.055f, 2.4f) : (var_B / 12.92f);

        float x = rr * 0.4124f + tg * 0.3576f + bb * 0.1805f;
        float y = rr * 0.2126f + tg * 0.7152f + bb * 0.0722f;
        float z = rr * 0.0193f + tg * 0.1192f + bb * 0.9505f;

        x = Mathf.Clamp(x, 0f, 0.9505f);
        y = Mathf.Clamp(y, 0f, 1.0000f);
        z = Mathf.Clamp(z, 0f, 1.0890f);

        LABColor lab = new LABColor(0, 0, 0);

        float xx = x / refX;
        float yy = y / refY;
        float zz = z / refZ;

        xx = (xx > 0.008856f) ? Mathf.Pow(xx, 1.0f / 3.0f) : ((7.787f * xx) + 16.0f / 116.0f);
        yy = (yy > 0.008856f) ? Mathf.Pow(yy, 1.0f / 3.0f) : ((7.787f * yy) + 16.0f / 116.0f);
        zz = (zz > 0.008856f) ? Mathf.Pow(zz, 1.0f / 3.0f) : ((7.787f * zz) + 16.0f / 116.0f);

        lab.L = (116.0f * yy) - 16.0f;
        lab.A = 500.0f * (xx - yy);
        lab.B = 200.0f * (yy - zz);

        return lab;
    }

    /// <summary>
    /// Reverse path: LAB to XYZ, linear RGB, then the sRGB curve; negative channels become 0,
    /// values above 1 are kept, and alpha is 1.
    /// </summary>
    public static Color ToColor(LABColor lab)
    {
        float refX = 0.9505f;
        float refY = 1.0000f;
        float refZ = 1.089f;

        float y1 = (lab.l + 16.0f) / 116.0f;
        float x1 = y1 + (lab.a / 500.0f);
        float z1 = y1 - (lab.b / 200.0f);

        float ratio = 6.0f / 29.0f;
        x1 = (x1 > ratio) ? refX * (x1 * x1 * x1) : (x1 - 16.0f / 116.0f) * 3 * (ratio * ratio) * refX;
        y1 = (y1 > ratio) ? refY * (y1 * y1 * y1) : (y1 - 16.0f / 116.0f) * 3 * (ratio * ratio) * refY;
        z1 = (z1 > ratio) ? refZ * (z1 * z1 * z1) : (z1 - 16.0f / 116.0f) * 3 * (ratio * ratio) * refZ;

        float r1 = x1 * 3.2410f - y1 * 1.5374f - z1 * 0.4986f;
        float g1 = -x1 * 0.9692f + y1 * 1.8760f - z1 * 0.0416f;
        float b1 = x1 * 0.0556f - y1 * 0.2040f + z1 * 1.0570f;

        r1 = (r1 > 0.0031308f) ? (1.055f * Mathf.Pow(r1, 1.0f / 2.4f) - 0.055f) : 12.92f * r1;
        g1 = (g1 > 0.0031308f) ? (1.055f * Mathf.Pow(g1, 1.0f / 2.4f) - 0.055f) : 12.92f * g1;
        b1 = (b1 > 0.0031308f) ? (1.055f * Mathf.Pow(b1, 1.0f / 2.4f) - 0.055f) : 12.92f * b1;

        r1 = (r1 > 0) ? r1 : 0;
        g1 = (g1 > 0) ? g1 : 0;
        b1 = (b1 > 0) ? b1 : 0;

        return new UnityEngine.Color(r1, g1, b1);
    }

    public Color ToColor()
    {
        return ToColor(this);
    }

    public override string ToString()
    {
        return "L:" + l + " A:" + a + " B:" + b;
    }

    /// <summary>
    /// Exact per-component float comparison, so values differing only by rounding are unequal; the
    /// hash XORs the same three components.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || this.GetType() != obj.GetType())
        {
            return false;
        }

        return this == (LABColor)obj;
    }

    public override int GetHashCode()
    {
        return l.GetHashCode() ^ a.GetHashCode() ^ b.GetHashCode();
    }

    public static bool operator ==(LABColor item1, LABColor item2)
    {
        return (item1.l == item2.l) && (item1.a == item2.a) && (item1.b == item2.b);
    }

    public static bool operator !=(LABColor item1, LABColor item2)
    {
        return (item1.l != item2.l) || (item1.a != item2.a) || (item1.b != item2.b);
    }
}

public class ZPixelTool : MonoBehaviour
{
    /// <summary>
    /// Distinct opaque colors found so far; paletteRef[i] counts the sampled pixels mapped to
    /// palette[i], and both lists grow together.
    /// </summary>
    private List<Color32> palette = new List<Color32>();
    private List<int> paletteRef = new List<int>();

    public RawImage image;

    /// <summary>
    /// Distinct colors left after the last MakePixel; 0 before any call.
    /// </summary>
    private int _finalCount;
    public int FinalCount
    {
        get
        {
            return _finalCount;
        }
    }

    /// <summary>
    /// Flattens alpha onto white, then returns the first palette entry within distance 1800,
    /// bumping its count, or appends the color with count 1. The first match in insertion order
    /// wins, not the closest. Half-transparent black (a 128) becomes 128/255*0 + 127 = 127 per
    /// channel.
    /// </summary>
    private int InsertPalette(Color32 color)
    {
        color.r = (byte)((float)color.a / 255f * (float)color.r + (float)(255 - color.a));
        color.g = (byte)((float)color.a / 255f * (float)color.g + (float)(255 - color.a));
        color.b = (byte)((float)color.a / 255f * (float)color.b + (float)(255 - color.a));
        color.a = 255;

        for (int i = 0; i < palette.Count; i++)
        {
            // E.g. a green difference of 21 gives 4*21*21 = 1764 and matches, while 22 gives 1936
            // and adds a new entry.
            if (CalcColorDiff(palette[i], color) <= 1800f)
            {
                paletteRef[i]++;
                return i;
            }
        }

        palette.Add(color);
        paletteRef.Add(1);

        return palette.Count - 1;
    }

    /// <summary>
    /// Weighted squared RGB distance (weights 2, 4, 3, no square root); bytes promote to int, so
    /// the largest value is 9*255*255 = 585225.
    /// </summary>
    private double CalcColorDiff(Color32 c1, Color32 c2)
    {
        double result = 2 * (c1.r - c2.r) * (c1.r - c2.r) + 4 * (c1.g - c2.g) * (c1.g - c2.g) + 3 * (c1.b - c2.b) * (c1.b - c2.b);
        return result;
    }

    /// <summary>
    /// Both colors pass through FromColor, with Color32 converting implicitly to a 0..1 Color;
    /// identical inputs give 0.
    /// </summary>
    private double CalcColorDiffCieDe2000(Color32 c1, Color32 c2)
    {
        double kL = 1; //공식에서 나오는 보정 계수 kL
        double kC = 1; //공식에서 나오는 보정 계수 kC
        double kH = 1; //공식에서 나오는 보정 계수 kH

        var lab1 = LABColor.FromColor(c1);
        var lab2 = LABColor.FromColor(c2);

        double C1 = Math.Sqrt(lab1.A * lab1.A + lab1.B * lab1.B);
        double C2 = Math.Sqrt(lab2.A * lab2.A + lab2.B * lab2.B);

        double Cm = (C1 + C2) / 2.0;
        // Cm^3, then Cm^3 * Cm^3 * Cm, giving Cm to the seventh power; C_p7 below takes the same
        // steps.
        double Cm7 = Cm * Cm * Cm; Cm7 *= Cm7 * Cm;
        // At Cm 0, G is 0.5 and a* is scaled by 1.5; as Cm grows well past 25, G tends to 0.
        double G = 0.5 * (1 - Math.Sqrt(Cm7 / (Cm7 + Math.Pow(25, 7))));

        double a1_p = (1 + G) * lab1.A; //전용 L*a*b* 좌표계의 보정된 a* 값
        double a2_p = (1 + G) * lab2.A;

        double C1_p = Math.Sqrt(a1_p * a1_p + lab1.B * lab1.B); //a1' 벡터의 길이
        double C2_p = Math.Sqrt(a2_p * a2_p + lab2.B * lab2.B);

        // Adding 360 before the modulo maps Atan2's -180..180 degrees onto 0..360.
        double h1_p = ((Math.Atan2(lab1.B, a1_p) * Mathf.Rad2Deg) + 360) % 360; //a1'b1' 면의 수직축과 a1' 사이의 각도
        double h2_p = ((Math.Atan2(lab2.B, a2_p) * Mathf.Rad2Deg) + 360) % 360; //a2'b2' 면의 수직축과 a2' 사이의 각도

        double dL_p = lab2.L - lab1.L; //명도 L*의 차이
        double dC_p = C2_p - C1_p; //채도 C'의 차이

        double dangle = Math.Abs(h1_p - h2_p);
        double dh_p; ///L*축, C', H'축의 각 차이값으로 만들어지는 삼각형에서 H' 차이에 해당하는 변의 길이

        // With either chroma 0 the hue is undefined, so the hue difference here and the mean hue
        // below are set to 0.
        if (C1_p * C2_p == 0)
            dh_p = 0;
        else
        {
            // Wraps into -180..180, e.g. h1 350 and h2 10 give dangle 340 with h2 ≤ h1, so dh = 10
            // - 350 + 360 = 20.
            if (dangle <= 180)
                dh_p = h2_p - h1_p;
            else if (dangle > 180 && h2_p <= h1_p)
                dh_p = h2_p - h1_p + 360.0;
            else
                dh_p = h2_p - h1_p - 360.0;
        }

        double dH_p = 2 * Math.Sqrt(C1_p * C2_p) * Math.Sin(Mathf.Deg2Rad * dh_p / 2.0);
        double L_p = (lab1.L + lab2.L) / 2.0;
        double C_p = (C1_p + C2_p) / 2.0;

        double h_p;
        if (C1_p * C2_p == 0)
            h_p = 0;
        else
        {
            // Mean hue taken the short way round: 350 and 10 sum to 360, not below it, so h_p =
            // (360 - 360) / 2 = 0.
            if (dangle <= 180)
                h_p = (h1_p + h2_p) / 2.0;
            else if (dangle > 180 && (h1_p + h2_p) < 360)
                h_p = (h1_p + h2_p + 360.0) / 2.0;
            else
                h_p = (h1_p + h2_p - 360.0) / 2.0;
        }

        double L_p2 = (L_p - 50.0);

        L_p2 *= L_p2;

        // SL is 1 at mean lightness 50 and grows away from it; SC and SH grow with mean chroma.
        double SL = 1 + 0.015 * L_p2 / Math.Sqrt(20 + L_p2); //가중치 SL
        double SC = 1 + 0.045 * C_p; //가중치 SC
        double T =
            (1 -
             0.17 * Math.Cos(Mathf.Deg2Rad * (h_p - 30.0)) +
             0.24 * Math.Cos(Mathf.Deg2Rad * (h_p * 2.0)) +
             0.32 * Math.Cos(Mathf.Deg2Rad * (h_p * 3.0 + 6.0)) -
             0.20 * Math.Cos(Mathf.Deg2Rad * (h_p * 4.0 - 63.0)));

        double SH = 1 + 0.015 * T * C_p; //가중치 SH
        // RT is 60·exp(-((h_p-275)/25)²) degrees, peaking at h_p 275; with RC it forms RS, the
        // term coupling the chroma and hue differences.
        double aa = (h_p - 275) / 25.0;
        aa *= aa;
        double RT = 2 * Math.Exp(-aa) * 30;

        double C_p7 = C_p * C_p * C_p;
        C_p7 *= C_p7 * C_p;
        double RC = 2.0 * Math.Sqrt(C_p7 / (C_p7 + Math.Pow(25, 7)));

        double RS = -Math.Sin(Mathf.Deg2Rad * RT) * RC;

        double f1 = dL_p / (kL * SL);
        double f2 = dC_p / (kC * SC);
        double f3 = dH_p / (kH * SH);

        double f = Math.Sqrt(f1 * f1 + f2 * f2 + f3 * f3 + RS * f2 * f3);

        return f;
    }

    /// <summary>
    /// colorRatio times the palette size, capped at colorMax, sets the target color count;
    /// blackWhite greys the output after reduction.
    /// </summary>
    public Texture2D MakePixel(Texture2D origin, int size, float colorRatio, int colorMax, bool useCIEDE2000 = true, bool blackWhite = false)
    {
        palette.Clear();
        paletteRef.Clear();

        // Aspect fit: a 200×100 source at size 50 gives scaleRatio 0.25, pdWid 1, pdHei 0.5 and
        // offsetY 0.25, so the image fills the middle half vertically.
        float scaleRatio = Mathf.Min(size / (float)origin.width, size / (float)origin.height);

        int[] convertedArray = new int[size * size];

        float pdWid = origin.width * scaleRatio / size;
        float pdHei = origin.height * scaleRatio / size;
        float offsetX = (1f - pdWid) * 0.5f;
        float offsetY = (1f - pdHei) * 0.5f;

        // x picks the row and y the column, written at y + x*size, the row-major order SetPixels32
        // uses.
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                float sdX = ((float)y + 0.5f) / (float)size;
                float sdY = ((float)x + 0.5f) / (float)size;

                // Cells outside the fitted area stay white and still go through InsertPalette, so
                // the margin adds to the count of white's entry.
                Color32 color = Color.white;

                if (sdX >= offsetX && sdX <= offsetX + pdWid && sdY >= offsetY && sdY <= offsetY + pdHei)
                {
                    color = origin.GetPixelBilinear((sdX - offsetX) / pdWid, (sdY - offsetY) / pdHei);
                }

                convertedArray[y + x * size] = InsertPalette(color);
            }
        }

        // pidOffset[i] is the palette index that entry i now maps to; it starts as the identity.
        int[] pidOffset = new int[palette.Count];

        for (int i = 0; i < palette.Count; i++)
            pidOffset[i] = i;

        // E.g. 40 colors, colorRatio 0.5 and colorMax 16 give ru = min(20, 16) = 16, so residual
        // is 24 merges.
        int ru = Mathf.Min((int)(colorRatio * palette.Count), colorMax);
        int residual = palette.Count - ru;

        if (residual > 0)
        {
            // Scores every pair i<j once and sorts ascending, so the most alike pair is tried
            // first; only the order of values is used.
            List<ColorDiff> diff = new List<ColorDiff>();

            for (int i = 0; i < palette.Count; i++)
            {
                for (int j = i + 1; j < palette.Count; j++)
                {
                    double val = useCIEDE2000 ? CalcColorDiffCieDe2000(palette[i], palette[j]) : CalcColorDiff(palette[i], palette[j]);
                    diff.Add(new ColorDiff(i, j, val));
                }
            }

            diff.Sort();

            while (diff.Count > 0)
            {
                ColorDiff first = diff[0];

                if (pidOffset[first.index1] != pidOffset[first.index2])
                {
                    int refA = paletteRef[pidOffset[first.index1]];
                    int refB = paletteRef[pidOffset[first.index2]];
                    int min = Mathf.Min(refA, refB);

                    // Merges only if the rarer side covers at most size*size/colorMax pixels
                    // (4096/16 = 256 at size 64); failing pairs are dropped, so the final count
                    // can stay above ru. colorMax must be nonzero whenever merges are needed.
                    if (min <= ((size * size) / colorMax))
                    {
                        // The side with fewer pixels is absorbed, index2 on a tie; every entry
                        // pointing at its representative is redirected, so earlier merges follow
                        // along.
                        int junkPid = refA < refB ? first.index1 : first.index2;
                        int aliasPid = refA < refB ? first.index2 : first.index1;
                        int orginPid = pidOffset[junkPid];

                        for (int i = 0; i < pidOffset.Length; i++)
                        {
                            if (pidOffset[i] == orginPid)
                                pidOffset[i] = pidOffset[aliasPid];
                        }

                        // The survivor's count becomes the sum, so later merges weigh the grown
                        // cluster.
                        paletteRef[pidOffset[aliasPid]] = refA + refB;
                        residual--;

                        if (residual <= 0)
                            break;
                    }
                }

                // Each pair is examined once; the loop ends when residual hits 0 or the pairs run
                // out.
                diff.RemoveAt(0);
            }
        }

        _finalCount = pidOffset.GroupBy(x => x).ToList().Count;

        Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);

        Color32[] colors = new Color32[size * size];

        for (int i = 0; i < convertedArray.Length; i++)
        {
            // Two lookups: the pixel's original palette index, then that entry's representative
            // color.
            Color32 col = palette[pidOffset[convertedArray[i]]];

            if(blackWhite)
            {
                // Channel average truncated to a byte: (30 + 60 + 90) * 0.3333 = 59.99 gives 59.
                byte bw = (byte)((col.r + col.g + col.b) * 0.3333f); 
                col = new Color32(bw, bw, bw, 255);
            }

            colors[i] = col;
        }

        texture.SetPixels32(colors);
        texture.Apply();

        // Point filtering keeps each cell a hard-edged square when the texture is drawn large.
        texture.filterMode = FilterMode.Point;

        return texture;
    }

    /// <summary>
    /// One candidate merge: two palette indices, index1 &lt; index2 as built, and their difference,
    /// ordered by difference for the sort.
    /// </summary>
    private class ColorDiff : IComparable<ColorDiff>
    {
        public int index1;
        public int index2;
        public double diff;

        public ColorDiff(int idx1, int idx2, double df)
        {
            index1 = idx1;
            index2 = idx2;
            diff = df;
        }

        /// <summary>
        /// Returns 0 for equal differences, which the sort may then order either way.
        /// </summary>
        public int CompareTo(ColorDiff obj)
        {
            if (diff - obj.diff > 0)
                return 1;

            return diff - obj.diff < 0 ? -1 : 0;
        }
    }
}
