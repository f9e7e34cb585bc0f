/// <summary>
/// Holds one zone ID and its video zone type; zoneId starts empty until the constructor sets it.
/// </summary>
public class ADCVideoZone {
    public ADCVideoZoneType zoneType;
    public string zoneId = string.Empty;
    public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType) {
        zoneId = newZoneId;
        zoneType = newVideoZoneType;
    }
}
