-- Tables of the call interface (PostgreSQL). Safe to load more than once.

create table if not exists department (
    departmentid text primary key,
    departmentname text,
    departmentnameen text
);

create table if not exists doctor (
    doctorid text primary key,
    departmentid text,
    doctorname text,
    doctornameen text,
    doctortitle text,
    doctortitleen text,
    doctorintroduction text
);

create table if not exists room (
    roomid text primary key,
    roomname text,
    roomnameen text,
    roomintroduction text,
    ledroomno text
);

-- devicecode: "1" room call screen, "2" queue screen; surgery calls also take "3"
create table if not exists terminal (
    deviceid text primary key,
    devicecode text,
    roomid text,
    departmentid text
);

-- the departments linked to a nurse
create table if not exists mnurse (
    nurseid text,
    deptid text,
    primary key (nurseid, deptid)
);

-- stateid: 0 arrived, 1 appointment, 2 called; isordinary: 0 regular, otherwise temporary
create table if not exists queue (
    queueid serial primary key,
    serialnumber text,
    departmentid text,
    roomid text,
    callroomid text,
    doctorid text,
    calldoctorid text,
    doctorname text,
    patiinfoname text,
    printqueueno text,
    rsrctypeid text,
    queueordertype text,
    stateid int not null default 0,
    isordinary int not null default 0,
    note text,
    treatmentbegintime text
);

create table if not exists operationschedule (
    serialnumber text primary key,
    operationroom text,
    department text,
    departmentid text,
    bed text,
    patientname text,
    gender text,
    age text,
    operationname text,
    operator text,
    ops1 text,
    ops2 text,
    ops3 text,
    ops4 text,
    anesthesiologist text,
    scrubnurse text,
    circulatingnurse text,
    status text,
    platform text,
    mainknifedoctor1 text,
    mainknifedoctor2 text,
    rowcolor text
);
