/*
 * Lets a user review and replace an employee's stored photo and face thumbnail. LoadAsync fetches
 * both from the image query, shows the photo through the embedded camera view model, and flags
 * when the camera's own face crop looks better. New images come from a file dialog, a camera
 * snapshot (through the PhotoTaken subscription) or the detected-face command. Each of these
 * stages bytes in newHdBytes and newFaceBytes, and SaveCommand is enabled only while at least one
 * is staged. Saving sends upload operations through the message stream and then clears the staged
 * bytes, while targetLoadId stops an older load from overwriting a newer one.
 */
using Prism.Commands;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Yummy.Client.UI;
using Yummy.Employees;
using Yummy.Types;
using ZensaRix.Utils;

namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Owns CameraVM and the PhotoTaken subscription, so Dispose has to be called to release them
    /// along with the current face bitmap's stream.
    /// </summary>
    public class EmployeeImagePickerVM : NavigationViewModelBase, IDisposable
    {

        private readonly IMessageStream mediator;
        private readonly IEmployeeImageQuery employeeQuery;

        /// <summary>
        /// Bytes waiting for Save, where null means nothing is staged for that size; clearImages
        /// and every save attempt reset both to null.
        /// </summary>
        private byte[]? newHdBytes;
        private byte[]? newFaceBytes;
        private string employeeName;
        private string message;

        public string Title { get; private set; }
        /// <summary>
        /// Byte lengths of the stored images, used by the better-face comparison. Nothing in this
        /// class assigns PhotoSize anything but null, and while it is null the lifted comparisons
        /// against it yield false.
        /// </summary>
        public int? FaceSize { get; set; }
        public int? PhotoSize { get; set; }

        public BitmapImage? FaceImage { get; set; }
        public EmployeeCameraViewModel CameraVM { get; set; }

        /// <summary>
        /// employeeId is the id that uploads are sent for and stays -1 until a load finishes;
        /// targetLoadId is the most recently requested load and is compared after each await.
        /// </summary>
        private int employeeId = -1;
        private int targetLoadId = -1; // initial value

        public string EmployeeName
        {
            get => employeeName;
            set
            {
                employeeName = value;
                RaisePropertyChanged(nameof(EmployeeName));
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        private bool detectedBetterFace;
        public bool DetectedBetterFace
        {
            get => detectedBetterFace;
            set
            {
                detectedBetterFace = value;
                RaisePropertyChanged(nameof(DetectedBetterFace));
            }
        }

        public DelegateCommand ChangePhotoCommand { get; private set; }
        public DelegateCommand GoBackCommand { get; private set; }
        public DelegateCommand UseDetectedFaceCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// The staged HD bytes are read back from CameraVM.PhotoBytes after SetPhoto, not taken
        /// from hdBytes, so whatever CameraVM keeps is what gets uploaded.
        /// </summary>
        private async void ExecuteChangePhoto()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Pictures|*.jpeg;*.jpg;*.png";
            var answer = ofd.ShowDialog();
            if (answer == true)
            {
                var rawBytes = File.ReadAllBytes(ofd.FileName);
                //or lossless compression
                byte[] hdBytes = await ImageTool.GenerateHDPhotoBytesLossless(rawBytes);
                // Runs only when a file was chosen, so cancelling the dialog leaves earlier staged
                // bytes and the current face in place.
                clearImages();
                // set the cameraVM with the new hdBytes.
                await CameraVM.SetPhoto(hdBytes);
                // extract the face from the new one, in ui thread.
                newHdBytes = CameraVM.PhotoBytes;
                if (CameraVM.HasFace)
                {
                    newFaceBytes = CameraVM.FaceBytes;
                    setFace(newFaceBytes);
                }
                else
                {
                    Message = "No face was detected";
                }
            }
            // Runs even when the dialog is cancelled, so the better-face hint is hidden either
            // way.
            SaveCommand.RaiseCanExecuteChanged();
            DetectedBetterFace = false;
        }

        private void ExecuteGoBack()
        {
            stateSubject.OnNext(ScreenStates.Main);
        }

        /// <summary>
        /// Adopts the camera view model's face crop as the staged thumbnail, and stages the camera
        /// photo too only when its byte length is below PhotoSize.
        /// </summary>
        private void ExecuteUseDetectedFace()
        {
            if (CameraVM.HasFace)
            {
                newFaceBytes = CameraVM.FaceBytes;
                setFace(newFaceBytes);
                //update the photo if the camera one is larger
                if (CameraVM.PhotoBytes.Length < PhotoSize)
                {
                    newHdBytes = CameraVM.PhotoBytes;
                }
                Message = "Click save to update photo";
            }
            DetectedBetterFace = false;

            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Uploads HD first and then the thumbnail, each with a fresh Guid and the employeeId from
        /// the last finished load. When only HD bytes are staged, the thumbnail is regenerated from
        /// them. mes starts as EmptySuccess, so with no HD staged the result rests on the face
        /// upload alone.
        /// </summary>
        private async void ExecuteSave()
        {
            // Let user know if there's nothing to save
            if (!CanSave())
            {
                Message = "Nothing new to save.";
                return;
            }

            ResultMessage mes = ResultMessage.EmptySuccess;
            Message = "Uploading photo, please wait...";

            // Upload HD photo if it exists
            if (newHdBytes is not null)
            {
                var hdOperation = new UploadEmployeePhotoOperation(Guid.NewGuid(), employeeId, newHdBytes, Talredex.ImageSize.HD);
                mes = await mediator.SendAsync(hdOperation);
            }

            // regenerate face if one isn't passed in
            if (newFaceBytes is null)
            {
                newFaceBytes = await ImageTool.GenerateFaceBytes(newHdBytes!);
            }

            // Upload face photo
            var faceOperation = new UploadEmployeePhotoOperation(Guid.NewGuid(), employeeId, newFaceBytes, Talredex.ImageSize.Thumbnail);
            var resFace = await mediator.SendAsync(faceOperation);

            // Example: the HD upload succeeds but the face upload fails, giving the retry message.
            // The staged bytes are still cleared below, so the user must pick or snap again.
            if (mes.Success && resFace.Success)
            {
                Message = "Saved";
            }
            else
            {
                Message = "Photo was not saved correctly, try again";
            }

            newFaceBytes = null;
            newHdBytes = null;
            SaveCommand.RaiseCanExecuteChanged();
            DetectedBetterFace = false;
        }

        /// <summary>
        /// Serves as SaveCommand's can-execute predicate and is also checked at the start of
        /// ExecuteSave.
        /// </summary>
        private bool CanSave()
        {
            return newHdBytes is not null || newFaceBytes is not null;
        }
        public EmployeeImagePickerVM(IMessageStream mediator, IEmployeeImageQuery employeeQuery)
        {
            Title = "Employee photo";
            this.mediator = mediator;
            this.employeeQuery = employeeQuery;

            ChangePhotoCommand = new DelegateCommand(ExecuteChangePhoto);
            UseDetectedFaceCommand = new DelegateCommand(ExecuteUseDetectedFace);
            // Because CanSave is the predicate, every path that changes the staged bytes calls
            // RaiseCanExecuteChanged so the button state follows.
            SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
            GoBackCommand = new DelegateCommand(ExecuteGoBack);

            CameraVM = new();
            // The subscription is kept so Dispose can end it; snapHandler then runs for each photo
            // the camera view model reports.
            snapSubscription = CameraVM.PhotoTaken.Subscribe(snapHandler);
        }

        /// <summary>
        /// Every block that writes state after an await first checks that targetLoadId still equals
        /// this employee. If a later call has replaced it, this call writes nothing more and leaves
        /// IsLoading to the later call.
        /// </summary>
        public async Task LoadAsync(EmployeeSummary emp)
        {
            clearImages();
            SaveCommand.RaiseCanExecuteChanged();
            EmployeeName = null;
            DetectedBetterFace = false;
            targetLoadId = emp.EmployeeId; // Set this before async gap

            IsLoading = true;
            // Clearing the camera photo first keeps the previous employee's photo and face off
            // screen during the fetch.
            await CameraVM.SetPhoto(null);
            await Task.Delay(100); // Give UI breathing room before heavy queries

            // If the user clicked another employee while we were here, skip this load
            if (targetLoadId == emp.EmployeeId)
            {
                try
                {
                    EmployeeName = $"[{emp.EmployeeId}] {emp.DisplayName}";

                    // Parallel Data Fetching
                    var faceTask = employeeQuery.GetFace(emp.EmployeeId);
                    var photoTask = employeeQuery.GetPhoto(emp.EmployeeId);
                    await Task.WhenAll(faceTask, photoTask);

                    var face = await faceTask;
                    var photo = await photoTask;

                    // Update Photo Data
                    if (targetLoadId == emp.EmployeeId && photo.Success)
                    {
                        await CameraVM.SetPhoto(photo.Result);
                    }

                    // Update Face Data
                    if (targetLoadId == emp.EmployeeId && face.Success)
                    {
                        FaceImage = ImageTool.MakeBitmap(face.Result);
                        FaceSize = face.Result.Length;
                        RaisePropertyChanged(nameof(FaceImage));
                        RaisePropertyChanged(nameof(FaceSize));
                    }

                    //Logic: Check for better face detection matches
                    Message = "";
                    if (targetLoadId == emp.EmployeeId && CameraVM.HasFace)
                    {
                        // Any one test is enough. Example: a stored thumbnail of 40,000 bytes and
                        // a camera crop of 15,000 bytes gives 30,000 < 40,000, so it is flagged. A
                        // null FaceImage or FaceSize makes its own comparison false.
                        if (
                            (CameraVM.FaceBytes.Length * 2 < FaceSize)
                            || (CameraVM.FaceWidth > FaceImage?.PixelWidth * 2)
                            || ((CameraVM.PhotoBytes.Length < PhotoSize) || (FaceImage?.PixelHeight < Talredex.ImageSizeUtils.ImageDimensionsTable[Talredex.ImageSize.Thumbnail].Item2 && FaceImage?.PixelHeight < CameraVM.FaceHeight))
                            )
                        {
                            Message = "detected a more efficient face";
                            DetectedBetterFace = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while fetching or decoding becomes the message. The code after the
                    // catch still runs, so the latest load still clears IsLoading and sets
                    // employeeId.
                    Message = ex.Message;
                }
            }
            // Set only by the latest requested load, so a superseded load cannot restore an older id.
            if (targetLoadId == emp.EmployeeId)
            {
                employeeId = emp.EmployeeId;
                IsLoading = false;
            }
            SaveCommand.RaiseCanExecuteChanged();


        }
        private void snapHandler(bool mock)
        {
            // Replaces anything staged before with the camera's photo and, when a face was found,
            // its crop.
            clearImages();
            newHdBytes = CameraVM.PhotoBytes;
            if (CameraVM.HasFace)
            {
                newFaceBytes = CameraVM.FaceBytes;
                setFace(newFaceBytes);
                Message = "";
            }
            else
            {
                Message = "No face was detected";
            }
            SaveCommand.RaiseCanExecuteChanged();
            DetectedBetterFace = false;
        }
        private void clearImages()
        {
            // The old bitmap's StreamSource is disposed before the reference is dropped. Bindings,
            // including SaveCommand, are notified because nothing is staged afterwards.
            if (FaceImage != null)
                FaceImage.StreamSource.Dispose();
            FaceImage = null;
            PhotoSize = null;
            FaceSize = null;
            newHdBytes = null;
            newFaceBytes = null;

            RaisePropertyChanged(nameof(FaceImage));
            RaisePropertyChanged(nameof(PhotoSize));
            RaisePropertyChanged(nameof(FaceSize));
            SaveCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// set both newFace and FaceImage.
        /// </summary>
        private void setFace(byte[] bytes)
        {
            // Disposes the previous bitmap's stream the same way clearImages does. It does not
            // assign newFaceBytes, so callers set it themselves.
            if (FaceImage != null)
                FaceImage.StreamSource.Dispose();
            FaceImage = ImageTool.MakeBitmap(bytes);
            RaisePropertyChanged(nameof(FaceImage));
            FaceSize = bytes.Length;
            RaisePropertyChanged(nameof(FaceSize));
        }
        IDisposable? snapSubscription;
        private bool isDisposed;
        public void Dispose()
        {
            // The isDisposed flag makes repeat calls do nothing; the subscription ends first so no
            // snapshot handler runs during teardown.
            if (isDisposed)
                return;
            isDisposed = true;
            snapSubscription?.Dispose();
            clearImages();
            CameraVM?.Dispose();
        }
    }

}
