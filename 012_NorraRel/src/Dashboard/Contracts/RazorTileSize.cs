/*
 * Three sizes a dashboard tile can take: standard, wide or full.
 */
namespace NorraRel.Dashboard.Contracts;

public enum RazorTileSize
{
    Standard,
    Wide,
    Full
}
