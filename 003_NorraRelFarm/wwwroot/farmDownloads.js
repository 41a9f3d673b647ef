// Browser downloads for the Farm pages. The pages call these globals through JS interop:
//   NorraRelFarmPickingResources.download(fileName, base64, mimeType?) -> { method, base64Length }
//   NorraRelFarmAwol.downloadText(fileName, text, mimeType?)
(function () {
    const xlsxType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    function saveBlob(fileName, blob) {
        const url = URL.createObjectURL(blob);
        const anchor = document.createElement("a");
        anchor.href = url;
        anchor.download = fileName;
        anchor.style.display = "none";
        document.body.appendChild(anchor);
        anchor.click();
        anchor.remove();
        setTimeout(() => URL.revokeObjectURL(url), 0);
    }

    function base64ToBytes(base64) {
        const binary = atob(base64 || "");
        const bytes = new Uint8Array(binary.length);
        for (let index = 0; index < binary.length; index++) {
            bytes[index] = binary.charCodeAt(index);
        }
        return bytes;
    }

    window.NorraRelFarmPickingResources = {
        download(fileName, base64, mimeType) {
            saveBlob(fileName, new Blob([base64ToBytes(base64)], { type: mimeType || xlsxType }));
            return { method: "anchor", base64Length: (base64 || "").length };
        }
    };

    window.NorraRelFarmAwol = {
        downloadText(fileName, text, mimeType) {
            saveBlob(fileName, new Blob([text ?? ""], { type: mimeType || "text/plain;charset=utf-8" }));
        }
    };
})();
