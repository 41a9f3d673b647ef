/*
 * Starts an Azurite blob process for one test class and waits until it answers a
 * service-properties request. Tests then get containers from it, and at the end the process is
 * killed and its folder deleted. xUnit calls InitializeAsync before the class's tests and
 * DisposeAsync after them. ConnectionString is therefore only usable after startup, and the
 * process field is set from then on.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Azure.Storage.Blobs;
using Xunit;

namespace Program.Tests;

/// <summary>
/// The Azure Blob storage emulator (azurite-blob, installed by .ci/run) started on 127.0.0.1 on a
/// free port with a throwaway folder, for the 001 blob jobs; its connection string is the
/// emulator's documented development account.
/// </summary>
public sealed class AzuriteBlobs : IAsyncLifetime
{
    readonly string folder = Directory.CreateTempSubdirectory("azurite-").FullName;
    Process process = null!;

    public string ConnectionString { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Binding port 0 lets the OS choose a free port; the listener is stopped at once so the
        // emulator can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        process = Process.Start(new ProcessStartInfo("azurite-blob", $"--blobHost 127.0.0.1 --blobPort {port} --location \"{folder}\" --silent --skipApiVersionCheck")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        // The blob endpoint names the chosen port and the account path, so clients built from this
        // string reach this emulator rather than one on the default port.
        ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;"
            + "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;"
            + $"BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
        var service = new BlobServiceClient(ConnectionString);
        // Retries about 100 times at 100 ms, roughly ten seconds; once the tries run out or the
        // process has exited, the filter no longer matches and the last exception fails fixture
        // setup.
        for (var tries = 0; ; tries++)
        {
            try
            {
                await service.GetPropertiesAsync();
                return;
            }
            catch (Exception) when (tries < 100 && !process.HasExited)
            {
                await Task.Delay(100);
            }
        }
    }

    public async Task<BlobContainerClient> ContainerAsync(string name)
    {
        var container = new BlobServiceClient(ConnectionString).GetBlobContainerClient(name);
        // Creating only when absent lets several tests ask for the same container name and share
        // it.
        await container.CreateIfNotExistsAsync();
        return container;
    }

    public Task DisposeAsync()
    {
        // Killing the whole tree also stops child processes, and waiting for exit comes before
        // deleting the folder so the emulator no longer holds its files.
        if (!process.HasExited) process.Kill(entireProcessTree: true);
        process.WaitForExit();
        Directory.Delete(folder, recursive: true);
        return Task.CompletedTask;
    }
}
