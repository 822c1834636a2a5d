-- The ids of the policy Gold, the variable ResponseHours and Gold's assignment to Helpdesk (once assigned), in that order.
SELECT CONVERT(varchar(30), p.id) + ' ' + CONVERT(varchar(30), v.id) + ' ' + ISNULL(CONVERT(varchar(30), a.id), '')
FROM kasadmin.SDPolicy p
JOIN kasadmin.KProcVar v ON v.ref = 'ResponseHours'
LEFT JOIN kasadmin.SDPolicyAssoc a ON a.sdPolicyFK = p.id
WHERE p.ref = 'Gold'
GO
