/*
 * Declares ODAOperations in the ODA storage namespace; the class has no members.
 */
using Newtonsoft.Json;
using RestSharp;
using Elnenor.MAM.Services;
using Elnenor.Library;


namespace PridaRex.Storage_Management.ODA
{
    public class ODAOperations
    {
    }
}
