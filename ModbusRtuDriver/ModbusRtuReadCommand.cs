/*
 * Base for read requests: it keeps the count of items to read, which defaults to 1 when built
 * without arguments. It also supplies a default request body of start address then count, each
 * written GetHiByte then GetLoByte. Subclasses provide GetValue to pull one item out of a
 * validated answer.
 */
using System;
using System.Collections.Generic;

namespace ModbusRtuDriver
{
    public abstract class ModbusRtuReadCommand : ModbusRtuCommand
    {
        public abstract object GetValue(byte[] answer, int index);

        protected UInt16 Quantity { get; set; }

        protected ModbusRtuReadCommand()
            : base()
        {
            Quantity = 1;
        }

        protected ModbusRtuReadCommand(byte slaveId, UInt16 startingAddress, UInt16 quantity) : base(slaveId, startingAddress)
        {
            Quantity = quantity;
        }

        /// <summary>
        /// Subclasses that do not override this method send exactly these four body bytes.
        /// </summary>
        protected override List<byte> BuildBodyMessageBytes()
        {
            return new List<byte>() 
            {
                StartingAddress.GetHiByte(),
                StartingAddress.GetLoByte(),
                Quantity.GetHiByte(),
                Quantity.GetLoByte(),
            };
        }


    }
}
