/*
 * Record linking a block's content, light and data to money, sellMoney, repairMoney and level
 * values, with IsSame deciding whether a given block matches it.
 */
namespace EconomyAPI
{
    public class EBlockData
    {
        public int content;
        public int light;
        public int data;
        public int money;
        public int sellMoney;
        public int repairMoney;
        public int level;
        public bool absolute;

        public EBlockData(int content, int light = 0, int data = 0, int money = 0, int sellMoney = 0, int repairMoney = 0, int level = 0, bool absolute = false)
        {
            this.content = content;
            this.light = light;
            this.data = data;
            this.money = money;
            this.sellMoney = sellMoney;
            this.repairMoney = repairMoney;
            this.level = level;
            this.absolute = absolute;
        }

        /// <summary>
        /// Only the incoming data is masked: for content 203 its low 8 bits are kept, and above 950
        /// bits 10–17 are shifted down. A non-absolute entry treats a stored light or data of 0 as
        /// matching anything, so data 0 matches data 7. An absolute entry needs all three values
        /// equal.
        /// </summary>
        public bool IsSame(int content, int light = 0, int data = 0)
        {
            if(content == 203)
            {
                data &= 0x0FF;
            }
            else if(content >950)
            {
                data = (data >> 10)&0x0FF;
            }
            if(this.absolute)
            {
                return this.content == content && this.light == light && this.data == data;
            }
            else
            {
                return this.content == content && (this.light == light|| this.light== 0) && (this.data == data || this.data == 0);
            }
        }

        
    }
}
