using System;
using System.Collections.Generic;

namespace Elnenor.Library.Playlist
{
    /// <summary>
    /// Sistemde kullanılan frame rate value'ları.
    /// 
    /// Sistem geneli dropframe ölçü olarak 29.97 kullanıyor.
    /// Bu durumda 1 dropframe dakikada 2 kare saymayarak aslında
    /// toplam kare sayısını kaçırıyoruz. 60 dakika sonunda bu hatanın
    /// 3.6 saniye olduğunu biliyoruz. Bu problemi çözmek
    /// için kesin değeri olan 29.97dropframe değerini kullanacağız.
    /// 
    /// Bu çözümün içinde setup > general kısmından frame rate değerini
    /// değiştirince sadece pure frame rate değerleri gösteriliyor.
    /// 
    /// Söz konusu 29.97 ve  59.94 değerleri uygulama içinde "DISPLAY".
    /// Bunları "PURE" değerleri ile karıştırmayın.
    /// 
    /// </summary>
    class FrameRateDefinition
    {
        public int Id { get; set; }
        public double FrameRateValue { get; set; }
        public string Name { get; set; }
        public bool IsDropFrame { get; set; }
        public bool IsInterlaced { get; set; }

        /// <summary>
        /// Built from Name, not IsInterlaced. "25p" gives "p25" and "23.976p" gives "p23976". Name
        /// must be non-empty.
        /// </summary>
        public string EnumValText
        {
            get
            {

                // An "i" name with any other rate falls through to the generic form, so "30i"
                // gives "i30".
                if (Name.EndsWith("i"))
                {
                    // These are exact double matches: only values equal to the literal 25.00 or
                    // 29.97 take these branches. The interlaced codes name the field rate, so
                    // "29.97i" gives "i5994".
                    if (FrameRateValue == 25.00)
                    {
                        return "i50";
                    }
                    else if (FrameRateValue == 29.97)
                    {
                        return "i5994";
                    }
                }


                string res = Name.Replace(".", "");
                res = res.Remove(res.Length - 1, 1 );
                // Moves the trailing scan letter in front of the number without its dot.
                res = Name[Name.Length-1].ToString() + res;

                return res;
               
            }
        }

        public FrameRateDefinition()
        { 

        }

        public FrameRateDefinition(int id, double frameRate, string name, 
            bool isDropFrame = false,       
            bool isInterlaced = false)
        {
            Id = id;
            FrameRateValue = frameRate;
            Name = name;
            IsDropFrame = isDropFrame;
            IsInterlaced = isInterlaced;
        }
    }
}
