using System.Net.Http;
using System.Net.Http.Json;
using Talredex;
using deepberry.PickTrays;

namespace deepberry
{
    /// <summary>
    /// Web query for the tray quality checks of a farm: the checks taken since a date, and the
    /// photo of one tray. It talks to the API that the run mode names (RunModeApi.RunMode), like
    /// the program's other web queries, under the "quality" route.
    /// </summary>
    public class QualityWebQuery
    {
        private const string path = "quality";
        private readonly HttpClient http;

        public QualityWebQuery()
        {
            http = new HttpClient { BaseAddress = AppUrls.GetAgrapi(RunModeApi.RunMode) };
        }

        /// <summary>
        /// The checks of the farm taken on or after the given day; null when the server does not
        /// answer with success.
        /// </summary>
        public async Task<IEnumerable<PickTrayCheck>?> GetPickTrayChecks(string organisationCode, DateTime from)
        {
            using var response = await http.GetAsync($"{path}/{Uri.EscapeDataString(organisationCode)}/picktrays?from={from:yyyy-MM-dd}");
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadFromJsonAsync<List<PickTrayCheck>>();
        }

        /// <summary>
        /// The photo bytes of a tray; the photo address is taken as given when absolute, else under
        /// the farm's quality route. Throws when the server does not answer with success.
        /// </summary>
        public async Task<byte[]?> GetTrayPhoto(string organisationCode, string photoUrl, CancellationToken cancellationToken)
        {
            var address = Uri.TryCreate(photoUrl, UriKind.Absolute, out var absolute)
                ? absolute
                : new Uri(http.BaseAddress!, $"{path}/{Uri.EscapeDataString(organisationCode)}/photos/{photoUrl.TrimStart('/')}");
            using var response = await http.GetAsync(address, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync(cancellationToken);
        }
    }
}

namespace deepberry.PickTrays
{
    /// <summary>One tray's quality check: when its photo was taken, the class the check gave it and where its photo is.</summary>
    public class PickTrayCheck
    {
        public DateTime TakenAt { get; set; }

        public string ClassAssigned { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public override string ToString() => $"{TakenAt:g}  {ClassAssigned}";
    }
}
