/*
 * Holds license validity, free-form detail pairs and two names; a new instance starts invalid and
 * empty.
 */
namespace MelmeZo.Models;
public class License
{
    public bool Valid {  get; set; } = false;
    public Dictionary<string,string> Details { get; set; } = new();
    public string FriendlyName { get; set; } = string.Empty;
    public string TrustedName { get; set; } = string.Empty;
}
