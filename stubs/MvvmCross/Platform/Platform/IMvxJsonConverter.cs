// Stand-in for MvvmCross 5's MvvmCross.Platform.Platform.IMvxJsonConverter (the Json plugin's service).
namespace MvvmCross.Platform.Platform
{
    public interface IMvxJsonConverter
    {
        T DeserializeObject<T>(string inputText);
        string SerializeObject(object toSerialise);
    }
}
