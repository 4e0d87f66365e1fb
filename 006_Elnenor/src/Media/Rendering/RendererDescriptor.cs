/*
 * Describes one output device by index, device type, name, description and a support flag. Index,
 * type, name and description are readonly and fixed by the constructor, while the support and
 * default flags are mutable fields. GetDeviceType feeds the type-based filtering done by device
 * managers. Equals defines identity by index, type and name only.
 */
namespace Media.Rendering
{
    using global::System;
    using global::System.Runtime.CompilerServices;
    using global::Elnenor.Player.Renderers;
    using global::Elnenor.Player.Engine.Renderer;

    internal class RendererDescriptor : IRendererDevice
    {
        private readonly string description;

        private readonly RendererDeviceType deviceType;

        private readonly string m_Name;

        private bool isSupported;

        private readonly int index;

        private bool isDefault;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescription()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RendererDeviceType GetDeviceType()
        {
            // Returns the type fixed at construction. It cannot change afterwards because the
            // field is readonly.
            return deviceType;
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSupported()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSupported(bool value)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Index()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RendererDescriptor(int index, RendererDeviceType deviceType, string name, bool isSupported, string description)
        {
            this.index = index;
            this.deviceType = deviceType;
            m_Name = name;
            // Name and m_Name receive the same string. Equals compares m_Name, while callers read
            // Name.
            Name = name;
            this.isSupported = isSupported;
            this.description = description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object other)
        {
            // Null and objects of other types give false. Description and the support flag are
            // ignored, and names are compared ordinally with ==. So (0, Both, "Program") equals
            // another (0, Both, "Program") even when the descriptions differ, but not (0, Both,
            // "program").
            return other is RendererDescriptor device && device.index == index && device.deviceType == deviceType && device.m_Name == m_Name;
        }
    }
}
