using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The native boost, std and msclr records that Module1's helpers work on. The part was built for a
// 32-bit process: every pointer is one 4-byte word, and the helpers reach the fields by word offset,
// so the records are opaque blocks of the sizes those offsets need.

namespace boost
{
	/// <summary>A boost::function: the manager word, then the functor's storage.</summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct mv { private int data; }

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct ms { private int data; }

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct df { private int data; }

	/// <summary>Owner of the indexer's native impl (oe) in its first word.</summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct od { private int data; }

	/// <summary>Owner of the still capturer's native impl (og) in its first word.</summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct of { private int data; }

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct pk { private int data; }

	namespace _bi
	{
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct dh { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dj { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dy { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ee { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ef { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct em { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct en { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct mn { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct mp { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct nf { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ng { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct nh { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct nm { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct nn { private int data; }
	}

	namespace _mfi
	{
		/// <summary>A pointer to a forwarder's member function.</summary>
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct di { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct mo { private int data; }
	}

	namespace mpl
	{
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct dk { }
	}

	namespace detail
	{
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct eq { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct es { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct nq { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ns { private int data; }

		namespace function
		{
			/// <summary>The storage a boost::function keeps its functor in.</summary>
			[NativeCppClass]
			[StructLayout(LayoutKind.Sequential, Size = 12)]
			internal struct function_buffer { private int data; }

			[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct function_obj_tag { }

			[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qh { private int data; }

			internal enum functor_manager_operation_type
			{
				clone_functor_tag,
				move_functor_tag,
				destroy_functor_tag,
				check_functor_type_tag,
				get_functor_type_tag
			}
		}
	}

	namespace signals.detail
	{
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct bound_objects_visitor { private int data; }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct value_tag { }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct dm { }
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct dn { }
	}
}

namespace std
{
	/// <summary>The proxy a checked container and its iterators share; word 0 points back at the container.</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Aux_cont { private int data; }

	/// <summary>A checked vector: proxy at word 0, first, last and end at words 3 to 5.</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _Container_base_aux { private int data; }

	/// <summary>The vector's 28-byte element: a string (proxy, 16-byte buffer or pointer, size, capacity).</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct fq { private int data; }

	/// <summary>Iterators: container word, then position word.</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct hz { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct oi { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct pq { private int data; }

	/// <summary>A list: proxy at word 0, head node at word 5, count at word 6.</summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	internal struct om
	{
		private int data;

		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct oo { private int data; }
	}

	/// <summary>A list: head node at word 5, count at word 6.</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct os { private int data; }

	/// <summary>A tree: proxy at word 0, head node at word 6, count at word 7.</summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct ov
	{
		private int data;

		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct const_iterator { private int data; }
	}

	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct pd { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct pi { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pl { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct pm { }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pp { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pr { private int data; }

	internal struct ps
	{
		/// <summary>Tree node: left, parent and right links, the value at byte 16, the nil flag at byte 41.</summary>
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _Node { private int data; }
	}

	internal struct pt
	{
		/// <summary>List node: next link, then the value at byte 8.</summary>
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _Node { private int data; }
	}

	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pu { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pv { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct pw { }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qc { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qd { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qe { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qf { private int data; }

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct qg
	{
		private int data;

		/// <summary>List node: next link, previous link, then the value pair at byte 8.</summary>
		[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _Node { private int data; }
	}

	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qi { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct qj { }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct qk { }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ql { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct qm { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 36)] internal struct qp { private int data; }
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct qq { private int data; }
}

namespace msclr
{
	/// <summary>A gcroot: the 32-bit value of a GCHandle in its one word.</summary>
	[NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct pj { private int data; }
}
