/*
 * Models a device whose equality and hashing depend only on its name, so devices match by name.
 */
using System;

namespace CoreBluetooth.Bluetooth
{
    public class Device
    {
        public Guid Id { get; set; }
        public string Name { get; private set; }
        public Device(string name)
        {
            this.Name = name;
        }

        public override bool Equals(object obj)
        {
           // Two devices with the same name but different Ids compare equal, and a non-Device
           // argument returns false.
           return  (obj is Device sObj) ? (this.Name.Equals(sObj.Name)) : false; 
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

    }
}
