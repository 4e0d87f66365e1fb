/*
 * Holds one name and string value pair; both stay null until set through the properties.
 */
namespace Elnenor.Player.RemoteControl.WebAPI.Operations
{
    public class OperationParameter
    {
        private string name;
        private string value;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
