// Stand-in for MvvmCross 4 (MvvmCross.Platform.Platform.IMvxJsonConverter): the JSON service the Json
// plugin registers (implemented on Newtonsoft.Json in MvvmCross.Plugins.Json).

namespace MvvmCross.Platform.Platform
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);

        T DeserializeObject<T>(string inputText);
    }
}
