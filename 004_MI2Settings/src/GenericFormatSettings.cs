/*
 * Inherits everything from MI2MPEGSettings, including its extension choice by muxer type.
 */
namespace MI2Settings
{
  public class GenericFormatSettings : MI2MPEGSettings
  {


  }
}
