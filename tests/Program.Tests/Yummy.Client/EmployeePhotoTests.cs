using ImageSize = Talredex.ImageSize;
using Xunit;
using Yummy.Client.Azure;
using Yummy.Client.DataStore;
using Yummy.Client.Employees;
using Yummy.Employees;
using Yummy.Types;

namespace Program.Tests;

/// <summary>
/// Employee photos as FarmAppService composes them: the photo client made from the organisation's
/// photo storage connection consumes the upload operation sent on the message stream, and the
/// employee query reads the photo back, against the blob emulator.
/// </summary>
public class EmployeePhotoTests(AzuriteBlobs azurite) : IClassFixture<AzuriteBlobs>
{
    static (PrePostFailMediator Stream, EmployeeLocalQuery Employees) Compose(string? connectionString, TestLogger logger)
    {
        var photos = new EmployeeAzureClient(connectionString!, "BERRY1", logger);
        var stream = new PrePostFailMediator("BERRY1", "grower@farm.test", "office", logger);
        stream.Subscribe<UploadEmployeePhotoOperation>(photos);
        return (stream, new EmployeeLocalQuery(new EmployeeDataStore(Path.Combine(Path.GetTempPath(), "unused-employees.db"), logger), new EmployeeMemoryStore(), null!, photos));
    }

    [Fact]
    public async Task SavedPhotoIsStoredAndReadBack()
    {
        var (stream, employees) = Compose(azurite.ConnectionString, new TestLogger());
        var jpeg = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };

        Assert.True((await stream.SendAsync(new UploadEmployeePhotoOperation(Guid.NewGuid(), 31, jpeg, ImageSize.HD))).Success);
        Assert.Equal(jpeg, (await employees.GetPhoto(31)).Result);
        // The photo pages upload the face as the thumbnail.
        var face = new byte[] { 0xFF, 0xD8, 9, 0xFF, 0xD9 };
        Assert.True((await stream.SendAsync(new UploadEmployeePhotoOperation(Guid.NewGuid(), 31, face, ImageSize.Thumbnail))).Success);
        Assert.Equal(face, (await employees.GetFace(31)).Result);
        Assert.False((await employees.GetPhoto(32)).Success);
    }

    [Fact]
    public async Task WithoutPhotoStorageTheSaveFailsAndTheEmployeeOpensWithNoFace()
    {
        var (stream, employees) = Compose(null, new TestLogger());

        Assert.False((await stream.SendAsync(new UploadEmployeePhotoOperation(Guid.NewGuid(), 31, [1, 2, 3], ImageSize.HD))).Success);
        Assert.False((await employees.GetFace(31)).Success);
    }
}
