/*
 * Immutable value record holding one alert's severity, title and detail text.
 */
namespace NorraRel.Farm.Contracts;

public sealed record FarmOperationsAlert(string Severity, string Title, string Detail);
