-- ec_role: the roles that Test/Test01.aspx lists (SQL Server 2016+ and the stand-in stubs/sqlserver.py take it)
drop table if exists ec_role;
create table ec_role
(
    role_id int not null primary key,
    role_name nvarchar(50) not null,
    role_permission nvarchar(500) null,
    role_delete bit not null default 0,
    role_default bit not null default 0
);
insert into ec_role (role_id, role_name, role_permission, role_delete, role_default) values (1, 'Administrator', 'all', 0, 0);
insert into ec_role (role_id, role_name, role_permission, role_delete, role_default) values (2, 'Editor', 'read,write', 0, 0);
insert into ec_role (role_id, role_name, role_permission, role_delete, role_default) values (3, 'Guest', 'read', 0, 1);
insert into ec_role (role_id, role_name, role_permission, role_delete, role_default) values (4, 'Auditor', 'read,audit', 1, 0);
