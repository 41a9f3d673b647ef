using Prism.Commands;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Media.Imaging;
using Yummy.Types;
using ZensaRix.Utils;

namespace ZensaRix.People.Employees;

/// <summary>
/// Holds the photo shown in the camera panel: one set from a file or the store, or one a camera
/// took (here PictureFileCamera, the camera's stand-in; announced through PhotoTaken). The face is
/// the part of the photo a face finder cut out; this PC has none, so a photo carries no face and
/// callers fall back to the full photo.
/// </summary>
public class EmployeeCameraViewModel : BindableBase, IDisposable
{
    private readonly Subject<bool> photoTakenSubject = new();
    private bool showStats = true;

    public EmployeeCameraViewModel()
    {
        TakePhotoCommand = new DelegateCommand(async () => await TakePhoto(PictureFileCamera.Snap()));
    }

    /// <summary>Takes a photo with the camera stand-in, PictureFileCamera.</summary>
    public DelegateCommand TakePhotoCommand { get; }

    /// <summary>Fires with true for a mock shot, false for a real one, after a camera took a photo.</summary>
    public IObservable<bool> PhotoTaken => photoTakenSubject.AsObservable();

    /// <summary>Whether the panel shows the photo's size details.</summary>
    public bool ShowStats
    {
        get => showStats;
        set => SetProperty(ref showStats, value);
    }

    public byte[]? PhotoBytes { get; private set; }
    public BitmapImage? Photo { get; private set; }
    public byte[]? FaceBytes { get; private set; }
    public int FaceWidth { get; private set; }
    public int FaceHeight { get; private set; }
    public bool HasFace => FaceBytes != null;

    /// <summary>
    /// Shows the given photo, or clears the panel for null. Any face found in an earlier photo is
    /// dropped with it.
    /// </summary>
    public Task SetPhoto(byte[]? photoBytes)
    {
        PhotoBytes = photoBytes;
        Photo = photoBytes == null ? null : ImageTool.MakeBitmap(photoBytes);
        Photo?.Freeze();
        FaceBytes = null;
        FaceWidth = 0;
        FaceHeight = 0;
        RaisePropertyChanged(nameof(PhotoBytes));
        RaisePropertyChanged(nameof(Photo));
        RaisePropertyChanged(nameof(FaceBytes));
        RaisePropertyChanged(nameof(HasFace));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shows a shot as the photo, in the HD form photos are kept in, and announces it as a stand-in
    /// camera's shot; nothing happens when no picture was taken.
    /// </summary>
    public async Task TakePhoto(byte[]? picture)
    {
        if (picture == null) return;
        await SetPhoto(await ImageTool.GenerateHDPhotoBytesLossless(picture));
        photoTakenSubject.OnNext(true);
    }

    public void Dispose()
    {
        photoTakenSubject.OnCompleted();
        photoTakenSubject.Dispose();
    }
}
