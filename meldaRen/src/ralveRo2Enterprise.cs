/*
 * Reads card serials through SmartCardReader and drives two output pins through SimpleIOClass.
 * Connect must succeed first, because ReadCardData returns an empty string until a reader has been
 * found.
 */
using SimpleIO;

namespace meldaRen
{
    public class ralveRo2Enterprise
    {

        const uint RED = 4;
        const uint GREEN = 5;
        
        SmartCardReader scard = new SmartCardReader();

        public bool Connect()
        {
            return scard.FindCardReader();
        }

        /// <summary>
        /// Gives the card serial as a decimal string, or empty when no card answers with a success
        /// status.
        /// </summary>
        public string ReadCardData()
        {
            return scard.FindCard();
        }


        public void setBoth()
        {
            setPin(RED);
            setPin(GREEN);

        }

        /// <summary>
        /// Clears the other pin first, so that only one colour stays set.
        /// </summary>
        public void setRed()
        {
            clearPin(GREEN);
            setPin(RED);
        }

        public void setGreen()
        {
            clearPin(RED);
            setPin(GREEN);
        }

        public void setOff()
        {
            clearPin (RED);
            clearPin (GREEN);
        }
        private void ToggleRFModulation(bool state)
        {
            
        }


      
        private void setPin(uint pin) {
            SimpleIOClass.SetPin(pin);
        }
        private void clearPin(uint pin) {
            SimpleIOClass.ClearPin(pin);
        }
    }
}
