GL General Ledger BATCH_TOTALS UPDATES
AR Accounts Receivable USE_RLS
JC Job Cost
PR Payroll
AP Accounts Payable
EQ Equipment Cost
