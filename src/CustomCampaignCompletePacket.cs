/// <summary>
/// Has no fields, so its JSON body is an empty object and only the type name carries meaning.
/// </summary>
public class CustomCampaignCompletePacket : SerializablePacket
{
    public CustomCampaignCompletePacket()
    {
    }
}
