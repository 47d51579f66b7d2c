/*
 * Preview step of image import. Start loads the image at ReadImagePath, and each slider change
 * rebuilds a black-and-white pixelated preview and recolors the slider bar by difficulty. OK
 * closes the dialog and sends a full-color pixel image at the current difficulty to be saved;
 * Cancel asks to import again from the retry button. With no loaded image, the preview and slider
 * color stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ZMainImportTransferDialog : ZGameDialogBase
{
    public RawImage _rawImage;
    public Slider _slider;
    public Image _sliderBar;
    public RectTransform _buttonRetry;

    const int sizeMin = 30;
    const int sizeMax = 100;

    Texture2D _originImage;
    Texture2D _pixelImage;
    float _difficulty;

    ZPixelTool _pixelTool = new ZPixelTool();

    void Start()
    {
        GetEventComp().Listen<SDKManagerEvents.SDKManagerCB>(evt => {
            if (evt.cbType == SDKManagerEvents.CBType.ZenSDK_ReadImageDone)
            {
                if (evt.cbStr == "0")
                    CloseDialog();
            }
        });

        if (File.Exists(ZImportImageLogic.ReadImagePath))
        {
            // Placeholder size only; LoadImage resizes the texture. If reading the file fails, no
            // source is set, as when the file is missing.
            Texture2D cutImage = new Texture2D(10, 10);
            try
            {
                byte[] fileData = File.ReadAllBytes(ZImportImageLogic.ReadImagePath);
                cutImage.LoadImage(fileData);
                _originImage = cutImage;
            }
            catch (System.Exception)
            { }
        }

        _difficulty = _slider.value;
        UpdateContent();
        _slider.onValueChanged.AddListener(OnDiffChanged);
    }

    public void OnDiffChanged(float v)
    {
        _difficulty = v;
        UpdateContent();
    }

    void UpdateContent()
    {
        if (_originImage == null)
            return;

        // The old preview texture is destroyed before it is replaced, so slider changes don't pile
        // up textures.
        if(_pixelImage != null)
            Destroy(_pixelImage);
        _pixelImage = CreatePixelImage(true);
        _rawImage.texture = _pixelImage;

        UpdateSliderColor();
    }

    void UpdateSliderColor()
    {
        Color minColor = new Color(36/255f, 247/255f, 33/255f);
        Color maxColor = new Color(237/255f, 35/255f, 35/255f);
        float minColorH, minColorS, minColorV;
        Color.RGBToHSV(minColor, out minColorH, out minColorS, out minColorV);
        float maxColorH, maxColorS, maxColorV;
        Color.RGBToHSV(maxColor, out maxColorH, out maxColorS, out maxColorV);

        // Hue goes by difficulty between the two fixed colors' hues, with the max color's
        // saturation and value; Mathf.Lerp clamps difficulty to 0..1.
        float h = Mathf.Lerp(minColorH, maxColorH, _difficulty);

        _sliderBar.color = Color.HSVToRGB(h, maxColorS, maxColorV);
    }

    Texture2D CreatePixelImage(bool blackWhite)
    {
        int size = Mathf.RoundToInt(sizeMin + (sizeMax - sizeMin) * _difficulty);
        // Difficulty 0..1 maps to a grid of 30..100, then is forced even. E.g. 0.45 gives 61.5,
        // rounded to 62, which stays 62; 0.5 gives 65, which integer halving turns into 64.
        size = (int)(Mathf.RoundToInt(size / 2) * 2.0f);
        bool useDither = false;
        // Rises linearly from 0.5 at difficulty 0 to 0.8 at difficulty 1.
        float colorCount = (0.5f + _difficulty * 0.3f);
        return _pixelTool.MakePixel(_originImage, size, colorCount, 80, useDither, blackWhite);
    }

    public void OnBackHome()
    {
        CloseDialog();
    }

    public void OnOK()
    {
        CloseDialog();
        GetEventComp().Send(GameEvents.ImportImageSave.Create(CreatePixelImage(false), true));
    }

    public void OnCancel()
    {
        GetEventComp().Send(GameEvents.ImportImage.Create(_buttonRetry));
    }
}
