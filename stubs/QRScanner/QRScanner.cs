// Stand-in for the QR scanner asset (DeviceCameraController, QRCodeDecodeController): the camera is a device,
// so the host shows it a frame (`qr TEXT`), which the decoder reads with ZXing.Net.
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class DeviceCameraController : MonoBehaviour {
    public bool isPlaying;
    internal LuminanceSource _frame;

    public void StartQRCamera() => isPlaying = true;

    // The picture in front of the camera: one byte of luminance a pixel.
    public void ShowFrame(byte[] luminance, int width, int height) =>
        _frame = new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
}

public class QRCodeDecodeController : MonoBehaviour {
    public delegate void QRScanFinished(string str);
    public event QRScanFinished onQRScanFinished;
    bool _isDecoding = true;

    void Update() {
        DeviceCameraController camera = GetComponent<DeviceCameraController>();
        if (!_isDecoding || !camera.isPlaying || camera._frame == null) return;
        Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(camera._frame)));
        camera._frame = null;
        if (result == null) return;
        _isDecoding = false;
        onQRScanFinished?.Invoke(result.Text);
    }

    public void StopWork() {
        _isDecoding = false;
        GetComponent<DeviceCameraController>().isPlaying = false;
    }

    public void Reset() => _isDecoding = true;
}
