/*
 * Base for write requests: Quantity starts at 0 and is raised only as subclasses accept values
 * through AddValue. This is what lets their builders refuse to build an empty request.
 */
namespace ModbusRtuDriver
{
    public abstract class ModbusRtuWriteCommand : ModbusRtuCommand
    {
        public abstract void AddValue(object val);
        
        protected ushort Quantity { get; set; }

        protected ModbusRtuWriteCommand() : base()
        {
            Quantity = 0;
        }

        protected ModbusRtuWriteCommand(byte slaveId, ushort startingAddress) : base(slaveId, startingAddress)
        {
            Quantity = 0;
        }
    }
}
