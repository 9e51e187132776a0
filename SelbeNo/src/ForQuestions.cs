/*
 * Collects question definitions (code, type, prompt and required flag) and gives each new one the
 * next sequence number, starting from 1. A code that was already added is ignored.
 */
using System;
using System.Collections.Generic;





namespace SelbeNo
{
    class clsQuestion
    {
        public string Code;
        public clsOptions.eCodeType Type;
        public string Prompt;
        public bool Required;
    }

    class Questions
    {
        private List<string> lCodes;

        private Dictionary<clsQuestion, int> lQs;

        private int iNext;

        public void Add(string Code, clsOptions.eCodeType Type, string Prompt, bool Required)
        {
            if (lCodes.Contains(Code) == true)
                return;

            var q = new clsQuestion();
            q.Code = Code;
            q.Type = Type;
            q.Prompt = Prompt;
            q.Required = Required;

            lCodes.Add(Code);
            // Numbers follow the order of insertion, and a rejected duplicate does not use up a
            // number.
            lQs.Add(q, iNext);
            iNext = iNext + 1;
        }

        public Questions()
        {
            lCodes = new List<string>();
            lQs = new Dictionary<clsQuestion, int>();
            iNext = 1;
        }
    }
}
