/*
 * Shows one alliance member's name and that member's transaction history, newest first, as one
 * text line per entry. Show stores the target account id in a static field before displaying the
 * menu, because Awake reads it to look up the member and filter Account.Alliance.TransactionLog.
 * If the id isn't among the alliance members, Awake closes the menu before registering
 * ActiveInstance.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModalMemberTransactions : UI_Menu {
    public GameObject LogTemplate;
    public LocalizedText Name;

    /// <summary>
    /// Assigned on every Show call, even when an instance already exists and Show then returns
    /// early.
    /// </summary>
    private static int TargetAccountId = 0;

    public static ModalMemberTransactions ActiveInstance;

    #region Public Methods
    public static void Show(int targetAccount) {
        TargetAccountId = targetAccount;

        if (ActiveInstance != null) { return; }


        UI_Menu.Display("ModalMemberTransactions");
    }
    public static void Hide() {
        if (ActiveInstance == null) { return; }

        ActiveInstance.Close();
    }
    #endregion
    protected override void Awake() {
        base.Awake();

        if (!Account.Alliance.Members.ContainsKey(TargetAccountId)) {
            Close();
            return;
        }

        ActiveInstance = this;

        LogTemplate.SetActive(false);

        var memberInfo = Account.Alliance.Members[TargetAccountId];

        Name.SetText(memberInfo.Name, memberInfo.NameLanguageId);

        List<AllianceMemberTransactionModel> log = Account.Alliance.TransactionLog
            .Where(l => l.AccountId == TargetAccountId)
            .ToList();
        // Compares y to x so the latest timestamp comes first.
        log.Sort((AllianceMemberTransactionModel x, AllianceMemberTransactionModel y) => {
            return y.Timestamp.CompareTo(x.Timestamp);
        });
        foreach(var item in log){
            // Each line reads as date, then currency icon and amount with no space between, then
            // the localized transaction type.
            CreateTransactionLog(string.Format("{0}: {1}{2} {3}",
                item.Timestamp.AutoConvertTimeToDate(),
                DisplayUtils.GetCurrencyIcon(item.Currency),
                item.Amount,
                Localization.GetString(item.TransactionType)));
        }
    }

    /// <summary>
    /// Clones the hidden template under the same parent with the template's local position and
    /// scale, then sets the clone's text to the finished line.
    /// </summary>
    private Transform CreateTransactionLog(string log) {
        GameObject node = GameObject.Instantiate(LogTemplate);
        node.SetActive(true);

        Transform t = node.transform;
        Transform templateTransform = LogTemplate.transform;
        t.SetParent(templateTransform.parent);
        t.localPosition = templateTransform.localPosition;
        t.localScale = templateTransform.localScale;

        node.GetComponent<LocalizedText>().SetText(log);

        return t;
    }

    #region Button Callbacks
    public void OnCloseTapped() {
        Close();
    }
    #endregion
}
