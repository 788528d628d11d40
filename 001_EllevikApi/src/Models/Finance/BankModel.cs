/*
 * Holds an account type id, an optional expense bank id and amount, an optional income bank id and
 * amount, a description and a string-to-int bank map, each as a get/set property over a private
 * field.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.Finance
{
    public record BankModel
    {
        int currentAccountType;
        int? expenseBankId;
        decimal? expenseMoney;
        int? incomeBankId;
        decimal? incomeMoney;
        string description;
        /// <summary>
        /// Record equality compares this dictionary by reference, so two models with equal entries
        /// in separate dictionaries are not equal.
        /// </summary>
        Dictionary<string, int> bankList;
        public BankModel()
        {
            // A new instance starts with an empty map rather than null, though the setter still
            // accepts null.
            BankList = new Dictionary<string, int>();
        }
        public int CurrentAccountTypeId { get => currentAccountType; set => currentAccountType = value; }
        public int? ExpenseBankId { get => expenseBankId; set => expenseBankId = value; }
        public decimal? ExpenseMoney { get => expenseMoney; set => expenseMoney = value; }
        public int? IncomeBankId { get => incomeBankId; set => incomeBankId = value; }
        public decimal? IncomeMoney { get => incomeMoney; set => incomeMoney = value; }
        public string Description { get => description; set => description = value; }
        public Dictionary<string, int> BankList { get => bankList; set => bankList = value; }
    }
}
