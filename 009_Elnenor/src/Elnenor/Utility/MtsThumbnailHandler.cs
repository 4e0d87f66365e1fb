/*
 * Declares the callback signature that receives a single thumbnail object.
 */
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Utility;

public delegate void MtsThumbnailHandler(CasThumbnail thm);
