/*
 * Declares A/V edit error kinds, progress and field-selection callbacks, MXF edit variants and
 * MPEG stream types.
 */
using Elnenor.Library;
using Elnenor.Library.Enums;
using System;

namespace Elnenor.Utility;

public enum AVEditExceptionType
{
	None,
	NoPermission,
	UnsupportedFileFormat,
	MixFormat,
	MixMXFFormat,
	UnsupportedMXFFormat
}

public delegate void AVEditProgressHandler(int progress);

public delegate void FieldSelectionHandler(CasFieldCollection selectedFields, object sender);

[Serializable]
public enum MXFEditType
{
	None,
	Generic,
	IMX,
	XDCAMHD
}

/// <summary>
/// The values are distinct powers of two (1, 2, 4), so bitwise combinations never collide.
/// </summary>
[Serializable]
public enum MpegStreamType
{
	PS = 1,
	ES = 2,
	TS = 4
}
