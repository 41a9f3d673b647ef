// Stands in for the camera that Fast IDs takes an employee's photo with, a device this PC does not
// have: a shot is a picture file the user picks, which EmployeeCameraViewModel.TakePhoto then hands
// on as a camera's photo.
using System.IO;

namespace ZensaRix.People.Employees;

public static class PictureFileCamera
{
    /// <summary>The picked picture's bytes, or null when none is picked.</summary>
    public static byte[]? Snap()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Pictures|*.jpeg;*.jpg;*.png" };
        return dialog.ShowDialog() == true ? File.ReadAllBytes(dialog.FileName) : null;
    }
}
