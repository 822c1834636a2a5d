-- The ids of the policy Gold, the variable ResponseHours and Gold's assignment to Helpdesk, in that order.
SELECT CONVERT(varchar(30), p.id) + ' ' + CONVERT(varchar(30), v.id) + ' ' + CONVERT(varchar(30), a.id)
FROM kasadmin.SDPolicy p, kasadmin.KProcVar v, kasadmin.SDPolicyAssoc a
WHERE p.ref = 'Gold' AND v.ref = 'ResponseHours' AND a.sdPolicyFK = p.id
GO
