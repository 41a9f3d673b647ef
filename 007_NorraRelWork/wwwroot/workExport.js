// Browser downloads for the Work pages: CSV text built in .NET, and report bundles streamed from .NET.

function saveBlob(fileName, blob) {
    const url = URL.createObjectURL(blob);
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
}

export function downloadCsv(fileName, csv) {
    saveBlob(fileName, new Blob([csv], { type: "text/csv;charset=utf-8" }));
}

export async function downloadStream(fileName, mediaType, streamReference) {
    const buffer = await streamReference.arrayBuffer();
    saveBlob(fileName, new Blob([buffer], { type: mediaType || "application/octet-stream" }));
}
