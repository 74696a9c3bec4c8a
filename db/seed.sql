-- The least data needed to sign in: one user.
insert into users(name, roles, developer) values ('admin', 'manager,attendance', 0);
