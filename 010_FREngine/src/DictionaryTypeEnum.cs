/*
 * Lists dictionary kinds as integers, and these values must stay fixed to match the component.
 */
namespace FREngine
{
    public enum DictionaryTypeEnum : int
    {
        
        DT_SystemDictionary = 0,
        
        DT_UserDictionary = 1,
        
        DT_RegularExpression = 2,
        
        DT_ExternalDictionary = 3,
    }
}
