/*
 * Holds a message resource id, its substitution values and an integer type, exposed through
 * get/set method pairs rather than properties.
 */
using System.Collections.Generic;

namespace pelrevel.mobile.BusinessLayer.Model
{
    public class Message
    {
        /// <summary>
        /// The setter stores the substitution list reference as given.
        /// </summary>
        private string messageResourceId;
        private List<string> messageSubstitutions;
        private int type;
        
        public string getMessageResourceId()
        {
            return messageResourceId;
        }

        public void setMessageResourceId(string messageResourceId)
        {
            this.messageResourceId = messageResourceId;
        }

        public List<string> getMessageSubstitutions()
        {
            return messageSubstitutions;
        }

        public void setMessageSubstitutions(List<string> messageSubstitutions)
        {
            this.messageSubstitutions = messageSubstitutions;
        }

        public int getType()
        {
            return type;
        }

        public void setType(int type)
        {
            this.type = type;
        }
    }
}
